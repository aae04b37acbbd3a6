/*
 * Keeps an ordered list of child JSON nodes and implements the shared node interface over it:
 * index access, add, remove, enumeration, text output and binary writing.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

namespace I2.Loc.SimpleJSON {
    public class JSONArray : JSONNode, IEnumerable
    {

        #region common interface

        List<JSONNode> m_List = new List<JSONNode>();

        public JSONArray()
        {
        }

        /// <summary>
        /// Out-of-range reads return a new JSONLazyCreator bound to this array instead of throwing.
        /// Out-of-range writes append, so with Count 2, setting index 5 stores the node at index 2.
        /// </summary>
        public override JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= m_List.Count)
                    return new JSONLazyCreator(this);
                return m_List[aIndex];
            }
            set
            {
                if (aIndex < 0 || aIndex >= m_List.Count)
                    m_List.Add(value);
                else
                    m_List[aIndex] = value;
            }
        }

        /// <summary>
        /// Arrays have no keys: the key is ignored, reads return a lazy creator, and writes append
        /// as Add does.
        /// </summary>
        public override JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(this); }
            set { m_List.Add(value); }
        }

        public override int Count
        {
            get { return m_List.Count; }
        }

        public override void Add(string aKey, JSONNode aItem){
            m_List.Add(aItem);
        }

        public override JSONNode Remove(int aIndex) {
            if (aIndex < 0 || aIndex >= m_List.Count)
                return null;
            JSONNode tmp = m_List[aIndex];
            m_List.RemoveAt(aIndex);
            return tmp;
        }
        /// <summary>
        /// Returns the given node whether or not it was in the list.
        /// </summary>
        public override JSONNode Remove(JSONNode aNode)
        {
            m_List.Remove(aNode);
            return aNode;
        }

        public override IEnumerable<JSONNode> Childs
        {
            get { 
                foreach(JSONNode N in m_List)
                    yield return N;
            }
        }
        public IEnumerator GetEnumerator()
        {
            foreach (JSONNode N in m_List)
                yield return N;
        }

        #endregion common interface

        /// <summary>
        /// The opening "[ " is 2 characters long, so a separator is written only once an item has
        /// been added.
        /// </summary>
        public override string ToString()
        {
            string tmp = "[ ";
            foreach (JSONNode N in m_List)
            {
                if (tmp.Length > 2) tmp += ", ";
                tmp += N.ToString();
            }
            tmp += " ]";
            return tmp;
        }

        public override string ToString(string aPrefix)
        {
            string tmp = "[ ";
            foreach (JSONNode N in m_List)
            {
                // The check is against 3 because the first item's newline and indent are added
                // after it, so the separator appears from the second item on.
                if (tmp.Length > 3) tmp += ", ";
                tmp += "\n" + aPrefix + "   ";
                tmp += N.ToString(aPrefix + "   ");
            }
            tmp += "\n" + aPrefix + "]";
            return tmp;
        }

        /// <summary>
        /// Writes the Array tag byte, then the count as a 4-byte integer, then each child's own
        /// serialization in list order.
        /// </summary>
        public override void Serialize(System.IO.BinaryWriter aWriter)
        {
            aWriter.Write((byte)JSONBinaryTag.Array);
            aWriter.Write(m_List.Count);
            for (int i = 0; i < m_List.Count; i++)
            {
                m_List[i].Serialize(aWriter);
            }
        }

    }
}
