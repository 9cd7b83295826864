/*
 * Wraps a BinaryReader over a caller's stream to read values in the layout QnBinaryWriter
 * produces. Unity vectors, quaternions and colors come back as consecutive floats, and strings sit
 * behind a presence flag. Reads are sequential, so callers must read fields in the same order they
 * were written, using SetPosition to jump. GetIndex scans the stream from its current position,
 * while FindBytes searches the separate byte array given to the constructor.
 */
using UnityEngine;
using System.IO;

public class QnBinaryReader {
	
	private BinaryReader _reader = null;
	
	public int _version = 0;
	
	public Stream _memoryStream;
	private byte[] _memoryBuffer = null;
	
	/// <summary>
	/// originalArray is kept only for FindBytes; nothing here checks that it holds the same bytes
	/// as stream.
	/// </summary>
	public QnBinaryReader(Stream stream, byte[] originalArray) {
		_reader = new BinaryReader(stream);
		
		_memoryStream = stream;
		_memoryBuffer = originalArray;
	}
	
	public void SetPosition(int position)
	{
		_reader.BaseStream.Seek(position, SeekOrigin.Begin);
	}
	
	public int GetStreamPosition()
	{
		return (int)_reader.BaseStream.Position;
	}
	
	public int GetIndex(string elementName)
	{
		// Reading starts at the current position and returns only the bytes that remain, so this
		// call moves the stream forward; callers must SetPosition before reading fields again.
		byte[] fileArray = _reader.ReadBytes((int)_memoryStream.Length);
		byte[] elementNameArray = System.Text.Encoding.UTF8.GetBytes(elementName);
		
		for(int i=0; i<=fileArray.Length-elementNameArray.Length;i++)
		{
			if(fileArray[i] == elementNameArray[0])
			{
				bool correct = true;
				
				for(int x=1; x<elementNameArray.Length && correct; x++)
				{
					byte first = fileArray[i + x];
					byte second = elementNameArray[x];
					
					if(first != second)
					{
						correct = false;
					}
					
				}
				
				if(correct)
				{
					// The result points a fixed 9 bytes past the end of the first match; a 5-byte
					// name found at offset 100 returns 114.
					return i + elementNameArray.Length + 9;
				}
			}
		}
		return -1;
	}
	
	public long FindBytes(byte[] search)
	{
		if(search.Length > _memoryBuffer.Length)
		{
			return -1;
		}
		
		// Each start offset from 0 to the buffer length minus the search length is compared byte
		// by byte, and the earliest match wins; a search longer than the buffer returns -1 above.
		for(long offset = 0; offset < _memoryBuffer.Length - search.Length + 1; offset++)
		{
			bool correct = true;
			for(long index = offset; index < offset + search.Length; index++)
			{
				if(search[index - offset] != _memoryBuffer[index])
				{
					correct = false;
					break;
				}
			}
			if(correct)
			{
				return offset;
			}
		}
		return -1;
	}
	
	public int ReadInt()
	{
		int result = 0;
		if(_reader != null)
		{
			result = _reader.ReadInt32();
		}
		return result;
	}
	
	public float ReadFloat()
	{
		float result = 0;
		if(_reader != null)
		{
			result = _reader.ReadSingle();
		}
		return result;
	}
	
	public string ReadString()
	{
		string result = null;
		
		if(_reader != null)
		{
			// The leading flag written by WriteString tells null apart from a string; false yields
			// null without reading further.
			bool exist = _reader.ReadBoolean();
			if(exist)
			{
				result = _reader.ReadString();
			}
		}
		return result;	
	}
	
	public bool ReadBool()
	{
		bool result = false;
		if(_reader != null)
		{
			result = _reader.ReadBoolean();
		}
		return result;
	}
	
	public Vector2 ReadVector2()
	{
		Vector2 result = new Vector2();
		
		if(_reader != null)
		{
			result.x = _reader.ReadSingle();
			result.y = _reader.ReadSingle();
		}
		return result;
	}
	
	public Vector3 ReadVector3()
	{
		Vector3 result = new Vector3();
		
		if(_reader != null)
		{
			result.x = _reader.ReadSingle();
			result.y = _reader.ReadSingle();
			result.z = _reader.ReadSingle();
		}
		
		return result;
	}
	
	public Quaternion ReadQuaternion()
	{
		Quaternion result = new Quaternion();
		
		if(_reader != null)
		{
			result.x = _reader.ReadSingle();
			result.y = _reader.ReadSingle();
			result.z = _reader.ReadSingle();
			result.w = _reader.ReadSingle();
		}
		
		return result;
	}
	
	public Color ReadColor()
	{
		Color result = new Color();
		
		if(_reader != null)
		{
			result.r = _reader.ReadSingle();
			result.g = _reader.ReadSingle();
			result.b = _reader.ReadSingle();
			result.a = _reader.ReadSingle();		
		}
		
		return result;
	}
	
	public void Close()
	{
		if(_reader != null)
		{
			_reader.Close();
		}
	}
}
