/*
 * Builds a small element tree on a document whose validator accepts every value, and prints it
 * through a console serializer. It then finds one element by id and one by name, removes the
 * first, and prints the tree again. Document.Serialize drives the walk by calling the delegates
 * that ConsoleSerializer hands out. Open builds the shared start of an element's text for both the
 * begin-element and one-line callbacks, and Indent picks the prefix from the element's depth.
 * OutputID is set once before the first Serialize, so both printouts include ids.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZwXML;

namespace ZwXmlExample
   {
   /// <summary>
   /// the caller's validators: every value passes unchanged
   /// </summary>
   class PassValidatorFactory : IValidatorFactory, IElementValidator, IDocumentValidator
      {
      /// <summary>
      /// Both factory methods return this, so one stateless instance validates every element and
      /// the document itself.
      /// </summary>
      public IElementValidator CreateElementValidator (Element elm, Document doc) { return this; }
      public IDocumentValidator CreateDocumentValidator (Document doc) { return this; }
      /// <summary>
      /// Each Verify method hands back its input unchanged, so classes, names, values, ids and
      /// parents are stored exactly as Main passes them.
      /// </summary>
      public string VerifyClass (string cls) { return cls; }
      public string VerifyNameModify (string name) { return name; }
      public string VerifyValueModify (string value) { return value; }
      public string VerifyAttribut (string att, string value) { return value; }
      public Element VerifyAddElement (Element parent, Element newElm) { return newElm; }
      public string VerifyAddAttribut (string att, string value) { return value; }
      public Element VerifyParentModify (Element parent) { return parent; }
      public string VerifyNamespaceSymble (string nsSymble) { return nsSymble; }
      public string VerifyNamespace (string ns) { return ns; }
      public string VerifyNamespaceReference (string nsr) { return nsr; }
      public string VerifyId (string id) { return id; }
      public Element VerifyRootElement (Element elm) { return elm; }
      }

   /// <summary>
   /// the caller's serializer: prints the document as XML text on the console
   /// </summary>
   class ConsoleSerializer : ISerializer
      {
      public bool IsWritingStarted { get { return false; } }
      public Encoding Encoding { get; set; }
      public TerminalType Terminal { get { return TerminalType.Other; } }
      public bool IsContainer { get { return false; } }
      public bool OutputID { get; set; }
      public void Flush () { }
      public void Close () { }
      public void Dispose () { }

      /// <summary>
      /// The depth is the number of ancestors: library is 0, shelf is 1 and the books are 2.
      /// </summary>
      private static string Indent (Element elm)
         {
         int depth = 0;
         for (Element p = elm.Parent; p != null; p = p.Parent) depth++;
         // Math.Min keeps the index inside s_strTabs, so any element deeper than the table reuses
         // its last entry.
         return Constan.s_strTabs[Math.Min (depth, Constan.s_iTabArrLength - 1)];
         }

      private string Open (Element elm)
         {
         // Only the opening part is built here; each caller appends its own ending, so the same
         // text serves both an element that has children and one printed on a single line.
         StringBuilder sb = new StringBuilder (Indent (elm) + Constan.s_strLt + elm.Class);
         if (OutputID)
            sb.Append (Constan.s_strSpace + Constan.s_strId + elm.Id + Constan.s_strDQuotation);
         // An element with a null or empty name gets no name attribute.
         if (!string.IsNullOrEmpty (elm.Name))
            sb.Append (Constan.s_strSpace + Constan.s_strName + elm.Name + Constan.s_strDQuotation);
         foreach (KeyValuePair<string, string> att in elm.Attributs)
            sb.Append (Constan.s_strSpace + att.Key + Constan.s_strEqual + Constan.s_strDQuotation + att.Value + Constan.s_strDQuotation);
         return sb.ToString ();
         }

      public Document.BeginDocumentCallbacker BeginDocumentDelegate ()
         {
         return (doc, u) => Console.WriteLine (Constan.s_strXMLHMark + Constan.s_strSpace + Constan.s_strEncoding
            + doc.Encoding.WebName + Constan.s_strDQuotation + Constan.s_strXMLTMark);
         }

      public Document.EndDocumentCallbacker EndDocumentDelegate () { return (doc, u) => Console.WriteLine (); }

      public Document.BeginElementCallbacker BeginElementCallbacker ()
         {
         // Returning true lets the walk go on into the children; in the tests, a false return
         // skips them and ends the element with bypassed set.
         return (elm, u) => { Console.WriteLine (Open (elm) + Constan.s_strGt + elm.Value); return true; };
         }

      /// <summary>
      /// This does nothing, because the begin-element callback already writes the value after the
      /// opening text.
      /// </summary>
      public Document.ValueCallbacker ValueDelegate () { return (value, u) => { }; }

      public Document.EndElementCallbacker EndElementDelegate ()
         {
         // The bypassed flag is ignored, so the closing text is always written, at the same indent
         // as the opening.
         return (bypassed, elm, u) => Console.WriteLine (Indent (elm) + Constan.s_strEndLtSlash + elm.Class + Constan.s_strGt);
         }

      public Document.ElementLineCallbacker ElementLineDelegate ()
         {
         // In the tests this callback serves elements without children, such as the books. An
         // empty value ends the element with s_strEndGtSlash; otherwise the value and a closing
         // tag follow on the same line.
         return (elm, u) => Console.WriteLine (Open (elm) + (string.IsNullOrEmpty (elm.Value) ? Constan.s_strEndGtSlash
            : Constan.s_strGt + elm.Value + Constan.s_strEndLtSlash + elm.Class + Constan.s_strGt));
         }
      }

   class Program
      {
      static void Main ()
         {
         Document doc = new Document (new PassValidatorFactory ());
         // The arguments are class, id, name, value and parent. With a null parent and an empty
         // document, library becomes the root.
         Element library = doc.AddElement ("library", "lib", "library", "", null);
         // The id is null, so the document generates one.
         Element shelf = doc.AddElement ("shelf", null, "novels", "", library);
         doc.AddElement ("book", "b1", "dune", new Dictionary<string, string> { { "year", "1965" } }, "Dune", shelf);
         doc.AddElement ("book", "b2", "emma", "Emma", shelf);
         // The root already exists, so this parentless note goes under library, as BuildTree
         // expects.
         doc.AddElement ("note", null, "note", "open daily", null);

         ConsoleSerializer serializer = new ConsoleSerializer { OutputID = true };
         Console.WriteLine ("Before:");
         doc.Serialize (serializer);

         Element byId = doc.GetElementById ("b2");
         // The true flag lets the search go below the root's own level. That is needed here,
         // because dune sits two levels down under shelf, and the "book" filter limits matches to
         // that class.
         Element byName = doc.GetElementByName ("dune", true, "book");
         // Path joins the names from the root with backslashes, so this prints library\novels\emma
         // and library\novels\dune.
         Console.WriteLine ("Found by id 'b2': " + byId.Path + ", by name 'dune': " + byName.Path);

         doc.RemoveElement (byId);
         // Removal also frees the id, so this prints False.
         Console.WriteLine ("Removed 'b2', id still known: " + doc.HasId ("b2"));
         Console.WriteLine ();
         Console.WriteLine ("After:");
         doc.Serialize (serializer);
         }
      }
   }
