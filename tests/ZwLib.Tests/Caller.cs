/*
 * Provides test doubles that Document drives through its validator, serializer and deserializer
 * interfaces. The validator sends most strings through the swappable Edit function and records id,
 * root and namespace-reference checks in Calls. The serializer appends one entry per traversal
 * callback to Log and can stop the walk from descending below one chosen id. The deserializer
 * replays fixed rows from a queue. Tests assert on Calls and Log afterwards to check the order of
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZwXML;

namespace ZwLib.Tests
   {
   /// <summary>
   /// the caller's validators: pass every value through 'Edit' and record the checks
   /// </summary>
   public class PassValidatorFactory : IValidatorFactory, IElementValidator, IDocumentValidator
      {
      /// <summary>
      /// The default is the identity. Tests swap in a function such as ToUpper to prove that
      /// setters store what the validator returns.
      /// </summary>
      public Func<string, string> Edit = s => s;
      /// <summary>
      /// Entries are added in call order; for example, BuildTree expects "id 1", "root 1", "id x",
      /// "id n", "ref p".
      /// </summary>
      public List<string> Calls = new List<string> ();

      public IElementValidator CreateElementValidator (Element elm, Document doc) { return this; }
      public IDocumentValidator CreateDocumentValidator (Document doc) { return this; }

      /// <summary>
      /// Class names bypass Edit, so an Edit change never alters them.
      /// </summary>
      public string VerifyClass (string cls) { return cls; }
      public string VerifyNameModify (string name) { return Edit (name); }
      public string VerifyValueModify (string value) { return Edit (value); }
      public string VerifyAttribut (string att, string value) { return Edit (value); }
      public Element VerifyAddElement (Element parent, Element newElm) { return newElm; }
      public string VerifyAddAttribut (string att, string value) { return Edit (value); }
      public Element VerifyParentModify (Element parent) { return parent; }
      public string VerifyNamespaceSymble (string nsSymble) { return Edit (nsSymble); }
      public string VerifyNamespace (string ns) { return Edit (ns); }
      public string VerifyNamespaceReference (string nsr) { Calls.Add ("ref " + nsr); return nsr; }
      public string VerifyId (string id) { Calls.Add ("id " + id); return id; }
      /// <summary>
      /// The root check logs the element's id, which lets a test tell which element became root.
      /// </summary>
      public Element VerifyRootElement (Element elm) { Calls.Add ("root " + elm.Id); return elm; }
      }

   /// <summary>
   /// the caller's serializer: records each callback, skips the children of the element with id 'Skip'
   /// </summary>
   public class RecordingSerializer : ISerializer
      {
      public List<string> Log = new List<string> ();
      /// <summary>
      /// While Skip is null, the begin-element callback returns true for every element whose id is
      /// not null.
      /// </summary>
      public string Skip;

      /// <summary>
      /// A callback that receives any user data other than this serializer logs "wrong udata" in
      /// place of its entry, so any comparison of the whole log then fails.
      /// </summary>
      private void Add (object udata, string entry) { Log.Add (udata == this ? entry : "wrong udata"); }

      public Document.BeginDocumentCallbacker BeginDocumentDelegate () { return (d, u) => Add (u, "BD"); }
      public Document.EndDocumentCallbacker EndDocumentDelegate () { return (d, u) => Add (u, "ED"); }
      public Document.BeginElementCallbacker BeginElementCallbacker ()
         { return (e, u) => { Add (u, "BE " + e.Id); return e.Id != Skip; }; }
      public Document.ValueCallbacker ValueDelegate () { return (v, u) => Add (u, "VL " + v); }
      public Document.EndElementCallbacker EndElementDelegate ()
         { return (b, e, u) => Add (u, "EE " + e.Id + (b ? " skipped" : "")); }
      public Document.ElementLineCallbacker ElementLineDelegate () { return (e, u) => Add (u, "EL " + e.Id); }

      public bool IsWritingStarted { get { return false; } }
      public Encoding Encoding { get; set; }
      public void Flush () { }
      public void Close () { }
      public void Dispose () { }
      public TerminalType Terminal { get { return TerminalType.Other; } }
      public bool IsContainer { get { return false; } }
      public bool OutputID { get; set; }
      }

   /// <summary>
   /// the caller's deserializer: reads { cls, id, parentId, name, value } rows from a list
   /// </summary>
   public class ListDeserializer : IDeserializer
      {
      /// <summary>
      /// Rows come out in the order they were passed in, and IsEOS turns true once the queue is
      /// empty.
      /// </summary>
      private Queue<string[]> m_rows;

      public ListDeserializer (params string[][] rows) { m_rows = new Queue<string[]> (rows); }

      public Encoding Encoding { get { return Encoding.UTF8; } }
      public string Version { get { return "1.0"; } }
      public bool IsEOS { get { return m_rows.Count == 0; } }
      public TerminalType Terminal { get { return TerminalType.Other; } }
      public bool IsContainer { get { return false; } }
      public IDeserializer Parent { get; set; }
      public string RootID { get { return null; } }

      public void ReadNextElement (Document doc, out string cls, out string id, out string parentId,
         out string name, out string nssymble, out string ns,
         out Dictionary<string, string> atts, out string value)
         {
         // The row layout is class, id, parent id, name, value. Namespace symbol, namespace and
         // attributes are always null, so replayed elements carry none.
         string[] row = m_rows.Dequeue ();
         cls = row[0]; id = row[1]; parentId = row[2]; name = row[3]; value = row[4];
         nssymble = null; ns = null; atts = null;
         }

      public void Close () { }
      public void Dispose () { }
      }
   }
