/*
 * Saves and loads the state of the current scene's elements in one binary stream. Serialize writes
 * each saveable element as its name followed by its own data, noting the byte offset where each
 * record starts. It then appends a table made of the marker "ElementSaveInfo", a count, and
 * name/offset pairs. Deserialize searches for that marker, rebuilds the table, and seeks to each
 * element's offset to load it. The element list is read live from QnGame's current scene script,
 * so these calls need that script to be a TSceneCode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QnScene : QnSerializable
{
	private string _name;
    public QnSaveState saveState;
    /// <summary>
    /// The list is fetched again on every access rather than cached.
    /// </summary>
    private List<QnElement> elements { get { return (QnGame.Instance.CurrentSceneScript as TSceneCode).elements; } }

	public string name
	{
		get { return _name; }
	}

    /// <summary>
    /// Pairs an element name with the stream position where its saved record begins.
    /// </summary>
    private class ElementSaveInfo
    {
        private string _elementName;
        private int _startOffset;

        public ElementSaveInfo (string elementName, int startOffset)
        {
            _elementName    = elementName;
            _startOffset    = startOffset;
        }

        public int GetStartOffset ()
        {
            return _startOffset;
        }

        public string GetElementName ()
        {
            return _elementName;
        }
    }

    public delegate void OnSceneClosed();
    public event OnSceneClosed _SceneClosingCallback;

    /// <summary>
    /// Holds ElementSaveInfo entries and is cleared and rebuilt by both Serialize and Deserialize.
    /// </summary>
    private ArrayList _elementSaveInfoArray = new ArrayList();

    public QnScene (string name)
	{
        _name = name;
        saveState = new QnSaveState(_name, this);
    }

    public void SetSceneElements (List<QnElement> Elements)
	{
	}

    public void InsertElementSaveInfo (string elementName, int startOffset, int endOffset)
    {
        ElementSaveInfo elementSaveInfo = new ElementSaveInfo(elementName, startOffset);

        if (elementSaveInfo != null)
            _elementSaveInfoArray.Add(elementSaveInfo);


    }

    /// <summary>
    /// This is a linear search by _objectName in which the first match wins. It returns -1 when the
    /// element isn't in the table, and Deserialize then skips that element.
    /// </summary>
    public int GetStartOffsetForElement (QnElement element)
    {
        for (int i = 0; i < _elementSaveInfoArray.Count; i++)
        {
            if (_elementSaveInfoArray[i] != null)
            {
                ElementSaveInfo elementSaveInfo = (ElementSaveInfo)_elementSaveInfoArray[i];

                if (elementSaveInfo != null)
                {
                    if (elementSaveInfo.GetElementName ().CompareTo (element._objectName) == 0)
                    {
                        return elementSaveInfo.GetStartOffset ();
                    }
                }
            }
        }

        return -1;
    }

    public QnElement GetElement (string name)
    {
        for (int i = 0; i < elements.Count;++i)
        {
            // The Unity bool check skips destroyed elements before their names are compared.
            if(elements[i]  && elements[i]._objectName == name)
                return elements[i];
        }

        return null;
    }

    private void PrintElements()
    {
        for(int i = 0; i < elements.Count; ++i)
	    {
            if(elements[i] != null
            && elements[i]
            && !elements[i].dontSave)
            {
	            Debug.Log ("Element: " + elements[i]._objectName);
            }
	    }
    }

    private bool CompareArrays (ArrayList value1, ArrayList value2)
	{
        if(value1.Count != value2.Count)
            return false;
        
        for(int i=0; i < value1.Count; ++i)
        {
            if(value1[i] != value2[i])
                return false;
        }

        return true;
	}

    /// <summary>
    /// Returns the listed element named after the root of this element's transform hierarchy. For
    /// example, an element under root "Drawer" yields the element named "Drawer". The result is
    /// null when the element is its own root, when no element matches, or when the match is marked
    /// dontSave.
    /// </summary>
    public QnElement GetParentElement (QnElement element)
    {
        if(element.gameObject && element.gameObject.transform.root)
        {
            string value = element.gameObject.transform.root.name;
            
            if(value.CompareTo(element._objectName) != 0)
            {
                for(int i = 0; i < elements.Count;++i)
                {
                    if(elements[i] != null && elements[i]._objectName.CompareTo(value) == 0)
                    {
                        if(elements[i].dontSave)
                            return null;
                        
						return elements[i];
                    }
                }
            }
            else
                return null;
        }

        return null;
    }

    public void Serialize (int version, QnBinaryWriter writer)
	{
        // The table is cleared so it lists only the records written in this pass.
        _elementSaveInfoArray.Clear ();

        for (int i = 0; i < elements.Count; i++)
        {
            if (elements[i] && !elements[i].dontSave)
            {
                // The offset is taken before the name is written, so loading seeks here and reads
                // the name first.
                int startOffset = (int)writer.GetCurrentPosition();

                writer.WriteString(elements[i]._objectName);

                elements[i].Serialize (version, writer, elements[i]);

                InsertElementSaveInfo(elements[i]._objectName, startOffset, (int)writer.GetCurrentPosition());
            }
        }

        // Write offset table
        writer.WriteString("ElementSaveInfo");

        // The count lets Deserialize know how many name/offset pairs follow the marker.
        writer.WriteInt(_elementSaveInfoArray.Count);

        for (int i = 0; i < _elementSaveInfoArray.Count; i++)
        {
            if (_elementSaveInfoArray[i] != null)
            {
                ElementSaveInfo elementSaveInfo = (ElementSaveInfo)_elementSaveInfoArray[i];

                if (elementSaveInfo != null)
                {
                    writer.WriteString(elementSaveInfo.GetElementName ());
                    writer.WriteInt(elementSaveInfo.GetStartOffset ());
                }
            }
        }
	}

	public void Deserialize (int version, QnBinaryReader reader)
	{
        // The marker is searched for as raw UTF-8 bytes. Without a match, the table stays empty
        // and every element's offset is -1, so nothing is loaded.
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes("ElementSaveInfo");


        long offset = reader.FindBytes(bytes);

        _elementSaveInfoArray.Clear();

        if (offset != -1)
        {
            // This skips past the marker bytes to the count written after it.
            reader.SetPosition ((int)offset + bytes.Length);

            int elementSaveInfoCount = reader.ReadInt();

            for (int i = 0; i < elementSaveInfoCount; i++)
            {
                string elementName  = reader.ReadString();

                int startOffset     = reader.ReadInt();

                InsertElementSaveInfo(elementName, startOffset, 0);
            }
        }

        for (int i = 0; i < elements.Count; i++)
        {
            QnElement element = elements[i];

            if (element && !element.dontSave)
            {
                // Elements whose object is inactive in the hierarchy are set up before their data
                // is read.
                if (!element.gameObject.activeInHierarchy)
                    element.SetupComponents();

                int startOffset = GetStartOffsetForElement(element);

                if (startOffset != -1)
                {
                    reader.SetPosition(startOffset);

                    // Reads past the name written ahead of the element's data so that the element
                    // reads from the start of its own record.
                    string elementName = reader.ReadString();

                    element.Deserialize (version, reader, element);
                }
            }
        }
	}

    public void OnSceneClose ()
    {
        // The event is raised only when at least one handler is subscribed.
        if (_SceneClosingCallback != null)
            _SceneClosingCallback ();
    }
}
