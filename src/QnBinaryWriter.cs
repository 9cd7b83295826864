/*
 * Mirrors QnBinaryReader: writes ints, floats, bools, strings and Unity structs to a BinaryWriter
 * in the exact order and layout the reader expects. When a caller assigns _debugStream, every
 * value except a null string is also written to that text stream as a line with QnUtil.NameOf's
 * result followed by the value. Close disposes both writers.
 */
using UnityEngine;
using System.IO;

public class QnBinaryWriter {
	
	private BinaryWriter _writer = null;
	
	public int _version = 0;
	
	public StreamWriter _debugStream = null;
	
	/// <summary>
	/// debugName is not stored; the debug log is enabled only by setting _debugStream after
	/// construction.
	/// </summary>
	public QnBinaryWriter(Stream stream, string debugName) {
		_writer = new BinaryWriter(stream);
	}
	
	public void WriteInt(int value)
	{
		if(_writer != null)
		{
			if(_debugStream != null)
			{
				string name = QnUtil.NameOf(value);
				_debugStream.Write(name + " " + value + "\n");
			}
			
			_writer.Write(value);
		}
	}
	
	public void WriteFloat(float value)
	{
		if(_writer != null)
		{
			if(_debugStream != null)
			{
				string name = QnUtil.NameOf(value);
				_debugStream.Write(name + " " + value + "\n");
			}
			
			_writer.Write(value);
		}
	}
	
	public void WriteString(string value)
	{
		if(_writer != null)
		{
			// A true flag followed by the length-prefixed string, or a lone false for null, lets
			// ReadString return null again.
			if(value != null)
			{
				if(_debugStream != null)
				{
					string name = QnUtil.NameOf(value);
					_debugStream.Write(name + " " + value + "\n");
				}
				
				_writer.Write(true);
				_writer.Write(value);
			}
			else
			{
				_writer.Write(false);
			}
		}
	}
	
	public void WriteBool(bool value)
	{
		if(_writer != null)
		{
			if(_debugStream != null)
			{
				string name = QnUtil.NameOf(value);
				_debugStream.Write(name + " " + value + "\n");
			}
			
			_writer.Write(value);
		}
	}
	
	public void WriteVector3(Vector3 value)
	{
		if(_writer != null)
		{
			if(_debugStream != null)
			{
				string name = QnUtil.NameOf(value);
				_debugStream.Write(name + " " + value + "\n");
			}
			
			// Components are written x, y, z with no tag or length, so ReadVector3 must read them
			// in the same order.
			_writer.Write(value.x);
			_writer.Write(value.y);
			_writer.Write(value.z);
		}
	}
	
	public void WriteVector2(Vector2 value)
	{
		if(_writer != null)
		{
			if(_debugStream != null)
			{
				string name = QnUtil.NameOf(value);
				_debugStream.Write(name + " " + value + "\n");
			}
			
			_writer.Write(value.x);
			_writer.Write(value.y);
		}
	}
	
	public void WriteQuaternion(Quaternion value)
	{
		if(_writer != null)
		{
			if(_debugStream != null)
			{
				string name = QnUtil.NameOf(value);
				_debugStream.Write(name + " " + value + "\n");
			}
			
			_writer.Write(value.x);
			_writer.Write(value.y);
			_writer.Write(value.z);
			_writer.Write(value.w);
		}
	}
	
	public void WriteColor(Color value)
	{
		if(_writer != null)
		{
			if(_debugStream != null)
			{
				string name = QnUtil.NameOf(value);
				_debugStream.Write(name + " " + value + "\n");
			}
			
			_writer.Write(value.r);
			_writer.Write(value.g);
			_writer.Write(value.b);
			_writer.Write(value.a);			
		}
	}
	
	public void Close()
	{
		if(_writer != null)
		{
			_writer.Close();
			
			// The debug stream is disposed only inside the writer check, so it stays open if
			// _writer is null.
			if(_debugStream != null)
			{
				_debugStream.Dispose();
			}
		}
	}
	
	public long GetCurrentPosition()
	{
		return _writer.BaseStream.Position;
	}
}
