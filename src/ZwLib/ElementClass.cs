/*
 * Represents one node of a Document tree: a class (tag), an id, a name, an optional namespace
 * symbol and value, an attribute table and a table of sub-elements keyed by id. Class, parent,
 * name, value, namespace fields and attributes are set through an element validator, which the
 * element gets lazily from its document's validator factory; the validator's return value is what
 * gets stored. Elements are built and linked by Document.AddElement through the internal
 * AddElement, and removal through RemoveElementById or RemoveAllSubElement asks the document to
 * drop the affected ids from its index before unlinking. EqualTo compares two subtrees field by
 * field.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZwBase;

namespace ZwXML
   {
   public class Element : IDisposable
      {
      /// <summary>
      /// One bit per field, so values can be combined with bitwise OR; this class does not read
      /// them.
      /// </summary>
      [Flags]
      public enum Fields
         {
         Tag = 0x01,             // 标签
         Id = 0x02,              // Id值
         Name = 0x04,            // Name值
         NSS = 0x08,            // 命名空间
         Namespace = 0x10,       // 命名空间的值
         AttributeName = 0x20,   // 属性名
         AttributeValue = 0x40,  // 属性值
         Value = 0x80,           // Value值
         }

      /// <summary>
      /// Pairs the namespace symbol with its value; as a struct it is held inline in the element
      /// and starts with both strings null.
      /// </summary>
      public struct tagNamespace
         {
         /// <summary>
         /// 命名空间符号
         /// </summary>
         public string name;
         /// <summary>
         /// 命名空间的值
         /// </summary>
         public string value;
         }

      #region members

      private string m_class;   //元素的标签亦即类名(elm-tag)
      private string m_id;      //元素的Id(属性)(attr-id)
      private tagNamespace m_namespace;   //元素的命名空间(属性)(attr-namespace)
      private string m_name;    //元素的名字(属性)(attr-name)
      private string m_value;   //元素的值(属性)(attr-value)

      /// <summary>
      /// Created on first read of Attributs and set back to null when null is assigned.
      /// </summary>
      private Dictionary<string, string> m_atts;    //元素的属性表(非重要属性)(attrs)

      /// <summary>
      /// 子元素容器(sy-elm)
      /// </summary>
      private Dictionary<string, Element> m_elements;

      #endregion
      #region aux-members

      // element value verity object
      // internaly handle with member m_doc, m_parent
      private IElementValidator m_ev;
      /// <summary>
      /// Must be set before ElmV is first used, because the validator comes from this document's
      /// factory.
      /// </summary>
      private Document m_doc;
      private Element m_parent;

      #endregion


      /// <summary>
      /// 元素(类)的初始化构造函数
      /// Element construction helper
      /// </summary>
      /// <param name="cls">元素的类（标签）名称</param>
      /// <param name="doc">文档</param>
      /// <param name="parent">父元素</param>
      /// <param name="id">Id</param>
      /// <param name="name">元素名</param>
      /// <param name="nssymble">命名空间的符号</param>
      /// <param name="ns">命名空间的值</param>
      /// <param name="atts">其他属性</param>
      /// <param name="value">元素的值</param>
      internal Element (
      string cls, Document doc, Element parent, string id, string name,
       string nssymble, string ns, Dictionary<string, string> atts, string value)
         {
         // Attributes are applied after Init so that ElmV can already reach the document; a null
         // table leaves the element with none.
         Init (cls, doc, parent, id, name, nssymble, ns, value);
         if (atts != null)
            Attributs = atts;
         }

      #region propertys

      /// <summary>
      /// get the class name of this element
      /// </summary>
      public string Class
         {
         get { return m_class; }
         }

      /// <summary>
      /// document where this element belongs to
      /// </summary>
      public Document Doc
         {
         get { return m_doc; }
         }

      /// <summary>
      /// get the parent element
      /// </summary>
      public Element Parent
         {
         get { return m_parent; }
         }

      /// <summary>
      /// Both namespace setters store the validator's returned string rather than the value passed
      /// in.
      /// </summary>
      public string Namespace
         {
         get { return m_namespace.value; }
         set 
            {
            m_namespace.value = ElmV.VerifyNamespace (value);
            }
         }
      
      public string NamespaceSymble
         {
         get { return m_namespace.name; }
         set 
            { 
            m_namespace.name = ElmV.VerifyNamespaceSymble (value); 
            }
         }

      /// <summary>
      /// Fixed after Init; when the element comes from Document.AddElement the id was already
      /// generated or passed through the document validator.
      /// </summary>
      public string Id { get { return m_id; } }

      public string Name
         {
         get { return m_name; }
         set
            {
            m_name = ElmV.VerifyNameModify (value);
            }
         }


      public string Value
         {
         get { return m_value; }
         set
            {
            m_value = ElmV.VerifyValueModify (value);
            }
         }

      /// <summary>
      /// attributs of this element
      /// </summary>
      public Dictionary<string, string> Attributs
         {
         get
            {
            if (m_atts == null)
               m_atts = new Dictionary<string, string> ();
            return m_atts;
            }
         // Assigning null discards the table; any other table replaces the contents entry by entry
         // through AddAttribut, so each pair is validated.
         set
            {
            if (value == null)
               {
               if (m_atts != null)
                  {
                  m_atts.Clear ();
                  m_atts = null;
                  }
               return;
               }

            if (m_atts == null)
               m_atts = new Dictionary<string, string> ();
            else
               m_atts.Clear ();

            foreach (KeyValuePair<string, string> att in value)
               AddAttribut (att.Key, att.Value);
            }
         }

      /// <summary>
      /// Created once per element on first use and reused afterwards; it needs Doc and its factory,
      /// so it fails if used before Init stores the document.
      /// </summary>
      protected internal IElementValidator ElmV
         {
         get
            {
            if (m_ev == null)
               {
               if (Doc == null || Doc.ValidatorFactory == null)
                  throw new InvalidOperationException ("Element.ElmV field get fail: null document or validator factory");
               m_ev = Doc.ValidatorFactory.CreateElementValidator (this, m_doc);
               }
            return m_ev;
            }
         }

      /// <summary>
      /// Created on first access; GetSubElementCount and EqualTo read m_elements directly so they
      /// do not create it.
      /// </summary>
      public Dictionary<string, Element> SubElements
         {
         get
            {
            if (m_elements == null)
               m_elements = new Dictionary<string, Element> ();
            return m_elements;
            }
         }


      /// <summary>
      /// Builds the path by walking parent links up to the top and prepending a backslash and each
      /// name. An ancestor with an empty name makes the result null, while an empty name on this
      /// element itself is just skipped. Example: root "a" with child "b" gives \a\b, which XMLPath
      /// splits into a and b.
      /// </summary>
      public XMLPath Path
         {
         get
            {
            /*
             * if there were a parent has a empty or null name, return null
             */
            StringBuilder sb = new StringBuilder ();

            Element elm = this;
            while (elm != null)
               {
               if (string.IsNullOrEmpty (elm.Name))
                  {
                  if (this != elm)
                     return null;
                  }
               else
                  sb.Insert (0, Constan.s_strPathSpliter + elm.Name);

               elm = elm.Parent;
               }
            return new XMLPath (sb.ToString ());
            }
         }

      #endregion


      #region method

      public void Dispose ()
         {
         Dispose (true);
         GC.SuppressFinalize (this);
         }

      /// <summary>
      /// Throws on a name already present, since Dictionary.Add rejects duplicate keys; SetAttribut
      /// overwrites instead and uses a different validator method.
      /// </summary>
      public void AddAttribut (string name, string value)
         {
         Attributs.Add (name, ElmV.VerifyAddAttribut (name, value));
         }

      public void SetAttribut (string name, string value)
         {
         Attributs[name] = ElmV.VerifyAttribut (name, value);
         }

      /// <summary>
      /// Direct children are checked by key first; with bFullSearch each child's subtree is
      /// searched in turn and the first hit is returned.
      /// </summary>
      public Element GetSubElementById (string id, bool bFullSearch)
         {
         if (SubElements.ContainsKey (id))
            return SubElements[id];

         if (bFullSearch)
            {
            Element subelm = null;

            foreach (KeyValuePair<string, Element> elm in SubElements)
               {
               subelm = elm.Value.GetSubElementById (id, true);
               if (subelm != null)
                  return subelm;
               }
            }

         return null;
         }

      /// <summary>
      /// All direct children are checked before any subtree, so a match directly under this element
      /// wins over a deeper one. Name and class are compared with ==, which is ordinal and
      /// case-sensitive.
      /// </summary>
      public Element GetSubElementByName (string name, bool bFullSearch, string className)
         {
         foreach (KeyValuePair<string, Element> elm in SubElements)
            {
            if (elm.Value.Name == name && elm.Value.Class == className)
               return elm.Value;
            }

         if (bFullSearch)
            {
            Element elm = null;
            foreach (KeyValuePair<string, Element> subelm in SubElements)
               {
               elm = subelm.Value.GetSubElementByName (name, true, className);
               if (elm != null)
                  return elm;
               }
            }

         return null;
         }

      /// <summary>
      /// Matches direct children first and then, with bFullSearch, every descendant; result is
      /// keyed by id, so Dictionary.Add throws if result already holds a matching id.
      /// </summary>
      public void GetElementsByClass (string cls, Dictionary<string, Element> result, bool bFullSearch)
         {
         if (result == null)
            throw new InvalidArgException ("Element", "GetElementsByClass", "null 'result' element container");

         foreach (KeyValuePair<string, Element> elm in SubElements)
            {
            if (elm.Value.Class == cls)
               result.Add (elm.Key, elm.Value);
            }

         if (bFullSearch)
            {
            foreach (KeyValuePair<string, Element> subelm in SubElements)
               {
               subelm.Value.GetElementsByClass (cls, result, true);
               }
            }
         }

      public int GetSubElementCount () 
         {
         if (m_elements == null)
            return 0;
         return m_elements.Count; 
         }

      /// <summary>
      /// The child is stored under its id after the validator accepts it; a sibling with the same
      /// id makes Add throw.
      /// </summary>
      internal void AddElement (Element elm)
         {
         SubElements.Add (elm.Id, ElmV.VerifyAddElement (this, elm));
         }

      /// <summary>
      /// The document drops the whole subtree's ids from its index before the child leaves this
      /// table; an unknown id throws LogicalException.
      /// </summary>
      public void RemoveElementById (string id)
         {
         if (!SubElements.ContainsKey (id))
            throw new LogicalException ("Element", "RemoveElementById", "id can not be found in sub-element set");
         Doc.ElementGoingToBeRemoved (SubElements[id]);
         SubElements.Remove (id);
         }

      /// <summary>
      /// Clears each child's subtree from the document index first and empties the table afterwards
      /// in one step, so the dictionary is not changed while it is enumerated.
      /// </summary>
      public void RemoveAllSubElement ()
         {
         if (GetSubElementCount () <= 0) return;

         foreach (KeyValuePair<string, Element> e in SubElements)
            {
            Doc.ElementGoingToBeRemoved (e.Value);
            }
         SubElements.Clear ();
         }

      /// <summary>
      /// Sub-elements are compared first, recursively and by id key, with a null table equal to an
      /// empty one; then class, name, namespace symbol, namespace, attributes and value. Strings
      /// use current-culture comparison, ignoring case when bCaseSensitive is false; for the
      /// namespace fields and the value, null and empty count as the same.
      /// </summary>
      public bool EqualTo (Element other, bool bCaseSensitive)
         {
         if (other == null)
            return false;

         if (m_elements == null)
            {
            if (other.m_elements == null || other.m_elements.Count <= 0)
               // go on
               ;
            else
               return false;
            }
         else
            if (other.m_elements == null)
            {
            if (m_elements.Count <= 0)
               // go on
               ;
            else
               return false;
            }
         else
            {
            if (m_elements.Count != other.m_elements.Count)
               return false;
            foreach (KeyValuePair<string, Element> subelm in m_elements)
               {
               if (!other.m_elements.ContainsKey (subelm.Key))
                  return false;
               if (!subelm.Value.EqualTo (other.m_elements[subelm.Key], bCaseSensitive))
                  return false;
               }
            }

         // Attribute values and the value are compared after trimming CR, LF, space and tab from
         // both ends only. Example: " ab\n" equals "ab", but "a b" does not equal "ab".
         char[] skipChars = new char[] { '\r', '\n', Constan.s_strSpace[0], Constan.s_strTab[0] };
         StringComparison strComparison = bCaseSensitive ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase;

         if (!Class.Equals (other.Class, strComparison)) return false;
         if (!Name.Equals (other.Name, strComparison)) return false;

         if (string.IsNullOrEmpty (NamespaceSymble))
            {
            if (!string.IsNullOrEmpty (other.NamespaceSymble))
               return false;
            }
         else
            {
            if (string.IsNullOrEmpty (other.NamespaceSymble))
               return false;
            if (!NamespaceSymble.Equals (other.NamespaceSymble, strComparison))
               return false;
            }

         if (string.IsNullOrEmpty (Namespace))
            {
            if (!string.IsNullOrEmpty (other.Namespace))
               return false;
            }
         else
            {
            if (string.IsNullOrEmpty (other.Namespace))
               return false;
            if (!Namespace.Equals (other.Namespace, strComparison))
               return false;
            }

         if (m_atts == null)
            {
            if (other.m_atts == null || other.m_atts.Count <= 0)
               // go on
               ;
            else
               return false;
            }
         else
            if (other.m_atts == null)
            {
            if (m_atts.Count <= 0)
               // go on
               ;
            else
               return false;
            }
         else
            {
            if (m_atts.Count != other.m_atts.Count)
               return false;
            foreach(KeyValuePair<string, string> attr in Attributs)
               {
               if(!other.Attributs.ContainsKey(attr.Key))
                  return false;
               string value = attr.Value.Trim (skipChars);
               string ovalue = other.Attributs[attr.Key].Trim (skipChars);
               if(!value.Equals(ovalue, strComparison))
                  return false;
               }
            }

         if (string.IsNullOrEmpty (Value))
            {
            if (!string.IsNullOrEmpty (other.Value))
               return false;
            }
         else
            {
            if (string.IsNullOrEmpty (other.Value))
               return false;
            string value = Value.Trim (skipChars);
            string ovalue = other.Value.Trim (skipChars);
            if (!value.Equals (ovalue, strComparison))
               return false;
            }

         return true;
         }


      /// <summary>
      /// Releases references and empties the tables without disposing sub-elements or removing any
      /// id from the document index.
      /// </summary>
      protected virtual void Dispose (bool disposing)
         {
         if (disposing)
            {
            m_class = null;
            m_id = null;
            m_name = null;
            m_value = null;
            if (m_atts != null)
               {
               m_atts.Clear ();
               m_atts = null;
               }

            if (m_elements != null)
               {
               m_elements.Clear ();
               m_elements = null;
               }

            m_ev = null;
            m_doc = null;
            m_parent = null;
            }
         }

      /// <summary>
      /// The document is stored first because ElmV, used by every later step, is created from it. A
      /// namespace symbol and value must be given together, else LogicalException. For a class
      /// containing a colon, the text before the first colon is checked as a namespace reference.
      /// Null name and value become empty, and tabs, LF and CR are deleted from the value, so
      /// "a\tb\r\n" is stored as "ab".
      /// </summary>
      protected internal void Init (string cls, Document doc, Element parent, string id, string name,
         string nssymble, string ns, string value)
         {
         if (doc == null)
            throw new InvalidArgException ("Element", "Init", "null document 'doc'");
         m_doc = doc;
         m_parent = ElmV.VerifyParentModify (parent);
         m_class = ElmV.VerifyClass (cls);
            
         if (!string.IsNullOrEmpty (nssymble))
            {
            if (string.IsNullOrEmpty (ns))
               throw new LogicalException (this.GetType ().FullName, "Init", "name space has been defined but it has a null or empty value");
            NamespaceSymble = nssymble;
            Namespace = ns;
            }
         else
            if (!string.IsNullOrEmpty (ns))
            throw new LogicalException (this.GetType ().FullName, "Init", "name space value has been given but it has no name");

         // verify class name
         if (m_class.Contains (Constan.s_strColon))
            {
            string[] segs = m_class.Split (new char[] { ':' });
            ElmV.VerifyNamespaceReference (segs[0]);
            }

         m_id = id;

         if (name == null) 
            name = string.Empty;
         Name = name;

         if (value == null) 
            value = string.Empty;
         value = value.Replace ("\t", "").Replace ("\n", "").Replace ("\r", "");
         Value = value;
         }

      #endregion
      }
   }
