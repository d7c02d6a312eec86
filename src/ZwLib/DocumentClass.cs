/*
 * Keeps an in-memory tree of Element objects with a single root, plus an index table mapping the
 * id of each element added through AddElement, the root included, to that element. AddElement
 * takes an id from the caller, checked by the document validator, or generates one, links the new
 * element under its parent or the root, and records it in the table. Removal first walks the
 * doomed subtree with the ERN callbacks so its ids leave the table, then unlinks it. DFSTravel
 * walks the tree depth first for callers, Serialize feeds that walk into an ISerializer, and
 * Deserialize rebuilds the tree from an IDeserializer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;

using ZwBase;

namespace ZwXML
   {
   public class Document : IDisposable
      {
      #region callbackers

      /// <summary>
      /// Delegates called by the depth-first walk; udata is the userData given to DFSTravel, passed
      /// unchanged to every call.
      /// </summary>
      public delegate void BeginDocumentCallbacker (Document doc, object udata);
      /// <summary>
      /// Returning false skips the element's value and all its sub-elements; EndElement is still
      /// called, with bElmWasBypassed set to true.
      /// </summary>
      public delegate bool BeginElementCallbacker (Element elm, object udata);
      /// <summary>
      /// Called instead of the Begin and End pair for an element with no sub-elements; such an
      /// element gets no separate Value call, so its value must be read from elm.
      /// </summary>
      public delegate void ElementLineCallbacker (Element elm, object udata);

      public delegate void EndDocumentCallbacker (Document doc, object udata);
      public delegate void EndElementCallbacker (bool bElmWasBypassed, Element elm, object udata);

      /// <summary>
      /// Receives only non-empty values, and only for elements that have sub-elements.
      /// </summary>
      public delegate void ValueCallbacker (string value, object udata);

      #endregion
      #region members and aux-members

      /// <summary>
      /// document validator
      /// </summary>
      private IDocumentValidator m_dv;

      /// <summary>
      /// root element
      /// </summary>
      private Element m_root;

      /// <summary>
      /// element index table
      /// </summary>
      private Dictionary<string, Element> m_index;

      /// <summary>
      /// element Id seed number
      /// </summary>
      private int m_idSeed;

      /// <summary>
      /// document validator factory, element validator factory will
      /// be not created directly and it'll be provided by document instance
      /// </summary>
      private IValidatorFactory m_VF;

      /// <summary>
      /// Stays UTF-16 (Encoding.Unicode) until it is set directly or Deserialize copies the
      /// deserializer's encoding.
      /// </summary>
      private Encoding m_encoding = Encoding.Unicode;

      #endregion

      /// <summary>
      /// construction
      /// </summary>
      /// <param name="vf"></param>
      public Document (IValidatorFactory vf)
         {
         // Goes through the property setter, so a null factory throws InvalidOperationException
         // during construction.
         ValidatorFactory = vf;
         }

      #region propertys

      public Element Root
         {
         get { return m_root; }
         }

      public IValidatorFactory ValidatorFactory
         {
         get { return m_VF; }
         set
            {
            if (value == null)
               throw new InvalidOperationException ("validator factory must not be null");
            m_VF = value;
            // Dropping the cached document validator makes DocV build a new one from the new
            // factory on next use; validators already cached by elements are not reset here.
            m_dv = null;
            }
         }

      public int IDSeed
         {
         get { return m_idSeed; }
         protected set { m_idSeed = value; }
         }

      public System.Text.Encoding Encoding
         {
         get { return m_encoding; }
         set { m_encoding = value; }
         }

      /// <summary>
      /// Created on first use from the current factory and cached until the factory is replaced or
      /// the document is disposed.
      /// </summary>
      protected internal IDocumentValidator DocV
         {
         get
            {
            if (m_dv == null)
               {
               if (ValidatorFactory == null)
                  throw new InvalidOperationException ("Document.DocV field get fail, null validator factory");
               m_dv = m_VF.CreateDocumentValidator (this);
               }
            return m_dv;
            }
         }

      /// <summary>
      /// Created on first access, so m_index can remain null on a document that has never used it;
      /// ContentEqualTo treats that null the same as an empty table.
      /// </summary>
      protected internal Dictionary<string, Element> IndexTable
         {
         get
            {
            if (m_index == null)
               m_index = new Dictionary<string, Element> ();
            return m_index;
            }
         }
      #endregion

      /// <summary>
      /// Starts one above the seed, steps upward past every number already used as an id, and
      /// leaves the seed one above the result. Example: seed 0 with ids "1" and "2" taken tries 1
      /// and 2, returns "3" and sets the seed to 4, so the next call starts trying at 5.
      /// </summary>
      public string GenerateReasonableId ()
         {
         int i = IDSeed;
         i++;
         for (; HasId (i.ToString ()); i++) ;
         IDSeed = i + 1;

         return i.ToString ();
         }

      /// <summary>
      /// Walks the subtree rooted at elmToRemove, that element included, with the ERN callbacks,
      /// which drop each visited id from the index table; parent links are left alone, so callers
      /// must unlink the element themselves.
      /// </summary>
      internal void ElementGoingToBeRemoved (Element elmToRemove)
         {
         if (elmToRemove == null)
            throw new InvalidArgException ("Document", "ElementRemoved", "'elmToRemove'");
         InternalDFSTravel (elmToRemove,
            ERNBeginDocument, ERNEndDocument, ERNBeginElement, ERNValue, ERNEndElement, ERNElementLine, this);
         }

      #region method

      public void Dispose ()
         {
         Dispose (true);
         GC.SuppressFinalize (this);
         }

      /// <summary>
      /// A null or empty id reports false without consulting the table.
      /// </summary>
      public bool HasId (string id)
         {
         if (string.IsNullOrEmpty (id)) return false;
         return IndexTable.ContainsKey (id);
         }

      /// <summary>
      /// The root is matched by id before the table is consulted; with no root every lookup returns
      /// null, whatever the table still holds.
      /// </summary>
      public Element GetElementById (string id)
         {
         if (string.IsNullOrEmpty (id)) return null;
         if (m_root == null) return null;
         if (m_root.Id == id) return m_root;
         if (!IndexTable.ContainsKey (id)) return null;
         return IndexTable[id];
         }

      /// <summary>
      /// The root matches on name alone, whatever its class; below the root both name and className
      /// must match, and bFullSearch lets the search go past the root's direct children.
      /// </summary>
      public Element GetElementByName (string name, bool bFullSearch, string className)
         {
         if (string.IsNullOrEmpty (name)) return null;
         if (m_root == null) return null;
         if (m_root.Name == name) return m_root;
         return m_root.GetSubElementByName (name, bFullSearch, className);
         }

      /// <summary>
      /// A null id asks for a generated one; any other id, empty included, goes to the document
      /// validator and the returned string becomes the id. A null parent means the root: the
      /// element is attached under the current root, or becomes the root after VerifyRootElement
      /// when there is none. The index entry is added last with Dictionary.Add, which throws
      /// ArgumentException on an id already present.
      /// </summary>
      public Element AddElement (string cls, string id, string name, 
         string nssymble, string ns, Dictionary<string, string> atts, string value, Element parent)
         {
         // a null id means you want the system generate a id for it.
         if (id == null)
            id = GenerateReasonableId ();
         else
            id = DocV.VerifyId (id);

         // With a null parent the element's parent is Root; for the very first element Root is
         // still null, so the root ends up with no parent.
         Element newElm = new Element (cls, this, parent ?? Root, id, name, nssymble, ns, atts, value);

         if (parent != null)
            {
            parent.AddElement (newElm);
            }
         else
            {
            if (Root != null)
               Root.AddElement (newElm);
            else
               m_root = DocV.VerifyRootElement (newElm);
            }

         IndexTable.Add (newElm.Id, newElm);

         return newElm;
         }

      /// <summary>
      /// simple version of add element, an additional method, wrap the general version of 'AddElement'
      /// </summary>
      /// <param name="cls"></param>
      /// <param name="id"></param>
      /// <param name="name"></param>
      /// <param name="value"></param>
      /// <param name="parent">element parent</param>
      /// <returns></returns>
      public Element AddElement (
         string cls, string id, string name, string value, Element parent)
         {
         // Passes no namespace symbol or namespace value and no extra attributes.
         return AddElement (cls, id, name, null, null, null, value, parent);
         }

      /// <summary>
      /// additional method, wrap the general version of 'AddElement'
      /// </summary>
      /// <param name="cls"></param>
      /// <param name="id"></param>
      /// <param name="name"></param>
      /// <param name="atts"></param>
      /// <param name="value"></param>
      /// <param name="parent"></param>
      /// <returns></returns>
      public Element AddElement (
         string cls, string id, string name, Dictionary<string, string> atts, string value, Element parent)
         {
         // Passes no namespace symbol or namespace value.
         return AddElement (cls, id, name, null, null, atts, value, parent);
         }

      /// <summary>
      /// remove an element, sub-element will be remove at the same time
      /// </summary>
      /// <param name="elm">element which to be removed</param>
      /// <returns>removed element</returns>
      public Element RemoveElement (Element elm)
         {
         // A null element is returned as null with no effect, which lets Deserialize clear a
         // document that has no root.
         if (elm == null)
            return null;

         // Ownership is checked both by Doc and by the id being in this index table, so an element
         // whose id already left the table is rejected.
         if (elm.Doc == null || this != elm.Doc || !IndexTable.ContainsKey (elm.Id))
            throw new LogicalException ("Document", "RemoveElement",
               "attempt to remove a element which not belongs to this document");

         if (elm.Doc == this)
            {
            // Only the root may lack a parent; removing it clears its whole subtree from the index
            // and leaves the document empty.
            if (elm.Parent == null)
               {
               if (elm != Root)
                  throw new LogicalException ("Element", "RemoveElement",
                     "the element to be removed has no parent and it's not root element neither");
               ElementGoingToBeRemoved (elm);
               m_root = null;
               }
            else
               {
               // The parent clears the subtree's ids from the index and then drops the element
               // from its sub-element table.
               elm.Parent.RemoveElementById (elm.Id);
               }
            }
         else
            throw new LogicalException ("Element", "RemoveElement",
               "the element to be removed does not belong to this document");

         return elm;
         }

      /// <summary>
      /// The document callbacks are required even for an empty document, which receives only
      /// BeginDocument and EndDocument; the element callbacks are checked only when a root exists.
      /// </summary>
      public void DFSTravel (BeginDocumentCallbacker cbBD, EndDocumentCallbacker cbED,
         BeginElementCallbacker cbBE, ValueCallbacker cbVL, EndElementCallbacker cbEE, ElementLineCallbacker cbEL, object userData)
         {
         if (cbBD == null || cbED == null)
            throw new InvalidArgException ("Document", "DFSTravel",
               "null delegate 'cbBD' or 'cbED'");
         if (Root == null)
            {
            cbBD (this, userData);
            cbED (this, userData);
            return;
            }

         if (cbBE == null || cbVL == null || cbEE == null || cbEL == null)
            throw new InvalidArgException ("Document", "DFSTravel",
               "null delegate 'cbBE' or 'cbVL' or 'cbEE' or 'cbEL'");

         cbBD (this, userData);

         InternalDFSTravel (Root,
            cbBD, cbED, cbBE, cbVL, cbEE, cbEL, userData);

         cbED (this, userData);
         }


      /// <summary>
      /// The serializer itself is passed as user data, so each of its delegates receives it as
      /// udata.
      /// </summary>
      public void Serialize (ISerializer serializer)
         {
         if (serializer == null)
            throw new InvalidArgException ("Document", "Serialize", "null serializer");

         DFSTravel (serializer.BeginDocumentDelegate (), serializer.EndDocumentDelegate (),
                                  serializer.BeginElementCallbacker (), serializer.ValueDelegate (),
                                  serializer.EndElementDelegate (), serializer.ElementLineDelegate (), serializer);
         }

      /// <summary>
      /// Removes the current content and copies the deserializer's encoding first. Each record with
      /// a non-null class becomes one element, and records with a null class are skipped. A
      /// parentId must name an element already read, so parents must come before their children in
      /// the stream; a record without parentId is attached under the root, or becomes the root when
      /// none exists yet, because parent is reset to null after every record.
      /// </summary>
      public void Deserialize (IDeserializer deserializer)
         {
         if (deserializer == null)
            throw new InvalidArgException ("Document", "Deserialize", "null deserializer");

         // clear the current dom
         RemoveElement (Root);
         // Empties the table even when there was no root to remove.
         IndexTable.Clear ();

         Encoding = deserializer.Encoding;

         // read from stream
         string cls;
         string id;
         string parentId;
         string name; 
         string nssymble; 
         string ns;
         Dictionary<string, string> atts;
         string value;

         Element parent = null;

         while (!deserializer.IsEOS)
            {
            deserializer.ReadNextElement (this, out cls, out id,
               out parentId, out name, out nssymble, out ns, out atts, out value);
            if (cls != null)
               {
               if (!string.IsNullOrEmpty (parentId))
                  {
                  // Checked before the lookup so a stream that names a parent before any root
                  // gives its own error rather than an unknown-parent error.
                  if (Root == null)
                     throw new InputStreamException ("Document", "Deserialize", "a parent element id was read from input stream before the root element was read");
                  parent = GetElementById (parentId);
                  if (parent == null)
                     throw new InputStreamException ("Document", "Deserialize", "cannot find parent id which was read from input stream");
                  }

               // Create a new element here and add it to it's parent one by one
               AddElement (cls, id, name, nssymble, ns, atts, value, parent);

               // back to null for next reading
               parent = null;
               }
            }
         }

      /// <summary>
      /// Releases references only: the root and other elements are not disposed, and Encoding reads
      /// null afterwards.
      /// </summary>
      protected virtual void Dispose (bool disposing)
         {
         if (disposing)
            {
            m_dv = null;
            m_root = null;
            m_encoding = null;
            if (m_index != null)
               {
               m_index.Clear ();
               m_index = null;
               }
            }
         }

      /// <summary>
      /// internal dfs travel method, just help to travel this document from root element.
      /// All elements were traveled may not be null
      /// </summary>
      /// <param name="elm">element you want to travel</param>
      /// <param name="cbBD">callbacker delegate of BeginDocument</param>
      /// <param name="cbED">callbacker delegate of EndDocument</param>
      /// <param name="cbBE">callbacker delegate of BeginElement</param>
      /// <param name="cbVL">callbacker delegate of Value</param>
      /// <param name="cbEE">callbacker delegate of EndElement</param>
      /// <param name="cbEL">callbacker delegate of ElementLine</param>
      /// <param name="userData">user data for the delegates, can be null</param>
      protected static void InternalDFSTravel (
         Element elm,
         BeginDocumentCallbacker cbBD,
         EndDocumentCallbacker cbED,
         BeginElementCallbacker cbBE,
         ValueCallbacker cbVL,
         EndElementCallbacker cbEE,
         ElementLineCallbacker cbEL,
         object userData)
         {
         // An element with sub-elements is reported as Begin, optional Value, each child in
         // SubElements enumeration order, then End; a leaf is reported only through cbEL. cbBD and
         // cbED are passed down but never called here, so document begin and end come from
         // DFSTravel alone.
         if (elm.SubElements.Count > 0)
            {
            bool bElmWasBypassed = !cbBE (elm, userData);
            if (!bElmWasBypassed)
               {
               if (elm.Value != null && elm.Value != string.Empty)
                  cbVL (elm.Value, userData);
               foreach (KeyValuePair<string, Element> subelm in elm.SubElements)
                  {
                  InternalDFSTravel (subelm.Value, cbBD, cbED, cbBE, cbVL, cbEE, cbEL, userData);
                  }
               }
            cbEE (bElmWasBypassed, elm, userData);
            }
         else
            {
            cbEL (elm, userData);
            }
         }


      /// <summary>
      /// The ERN callbacks form the removal walk used by ElementGoingToBeRemoved, which passes this
      /// document as udata; the two document callbacks only check that udata is that same document.
      /// </summary>
      protected internal static void ERNBeginDocument (Document doc, object udata)
         {
         Document document = udata as Document;
         if (document == null)
            throw new LogicalException ("Document", "ERNBeginDocument",
               "internal element remove notify found a unkown object");
         if (doc != udata)
            throw new LogicalException ("Document", "ERNBeginDocument",
               "internal element remove notify found a wrong document");
         }

      protected internal static void ERNEndDocument (Document doc, object udata)
         {
         Document document = udata as Document;
         if (document == null)
            throw new LogicalException ("Document", "ERNEndDocument",
               "internal element remove notify found a unkown object");
         if (doc != udata)
            throw new LogicalException ("Document", "ERNEndDocument",
               "internal element remove notify found a wrong document");
         }

      /// <summary>
      /// Removes the id of an element with sub-elements and returns true, so the walk continues
      /// into all its children.
      /// </summary>
      protected internal static bool ERNBeginElement (Element elm, object udata)
         {
         if (elm == null)
            throw new InvalidArgException ("Document", "ERNBeginElement", "null element 'elm'");
         if (udata == null)
            throw new InvalidArgException ("Document", "ERNBeginElement", "null user data 'udata'");
         Document document = udata as Document;
         if (document == null)
            throw new LogicalException ("Document", "ERNBeginElement",
               "internal element remove notify found a unkown object");

         document.IndexTable.Remove (elm.Id);

         return true;
         }

      /// <summary>
      /// Values and element ends need no index work during removal.
      /// </summary>
      protected internal static void ERNValue (string value, object udata) { }

      protected internal static void ERNEndElement (bool bElmBypassed, Element elm, object udata) { }

      /// <summary>
      /// Removes the id of a leaf; together with ERNBeginElement this reaches every element of the
      /// walked subtree.
      /// </summary>
      protected internal static void ERNElementLine (Element elm, object udata)
         {
         if (elm == null)
            throw new InvalidArgException ("Document", "ERNElementLine", "null element 'elm'");
         if (udata == null)
            throw new InvalidArgException ("Document", "ERNElementLine", "null user data 'udata'");
         Document document = udata as Document;
         if (document == null)
            throw new LogicalException ("Document", "ERNElementLine",
               "internal element remove notify found a unkown object");

         document.IndexTable.Remove (elm.Id);
         }

      /// <summary>
      /// Documents match when their index tables hold the same ids and each pair of elements is
      /// equal by Element.EqualTo; a null table and an empty one count as equal, so a document that
      /// never used its table equals an empty document.
      /// </summary>
      public bool ContentEqualTo (Document other, bool bCaseSensitive)
         {
         if (other == null)
            return false;

         if (m_index == null)
            {
            if (other.m_index == null || other.m_index.Count <= 0)
               // ok, go on
               ;
            else
               return false;
            }
         else
            if (other.m_index == null)
            {
            if (m_index.Count <= 0)
               // ok, go on
               ;
            else
               return false;
            }
         else
            if (m_index.Count != other.m_index.Count)
            return false;

         // When other has no table, this table was found empty above, so the loop body never reads
         // other.m_index.
         if (m_index != null)
            {
            foreach (KeyValuePair<string, Element> elm in m_index)
               {
               if (!other.m_index.ContainsKey (elm.Key))
                  return false;

               if (!elm.Value.EqualTo (other.m_index[elm.Key], bCaseSensitive))
                  return false;
               }
            }
         return true;
         }

      /// <summary>
      /// ConditionalAttribute drops calls to Clear from callers compiled without the Testing
      /// symbol. It disposes only the root element, not its sub-elements, and resets the seed so
      /// generated ids start again from 1.
      /// </summary>
      [Conditional ("Testing")]
      public void Clear ()
         {
         if (Root != null)
            Root.Dispose ();
         m_root = null;
         IndexTable.Clear ();
         m_idSeed = 0;
         }

      #endregion
      }
   }
