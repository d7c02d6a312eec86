/*
 * Runs xUnit tests over Document and Element: building with generated ids, setters routed through
 * the validator, lookups, removal, depth-first walks, serialization, deserialization, content
 * comparison, paths and clearing. Most tests start from Sample, a four-element tree built on the
 * shared m_vf. xUnit creates a new class instance for each test, so changes to m_vf's Edit and
 * Calls never reach another test.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Xunit;
using ZwBase;
using ZwXML;

namespace ZwLib.Tests
   {
   public class DocumentTests
      {
      private PassValidatorFactory m_vf = new PassValidatorFactory ();

      /// <summary>
      /// root r (root) with a (na, value va) holding b (nb), and c (nc)
      /// </summary>
      private Document Sample ()
         {
         Document doc = new Document (m_vf);
         Element r = doc.AddElement ("root", "r", "root", "", null);
         Element a = doc.AddElement ("item", "a", "na", "va", r);
         doc.AddElement ("leaf", "b", "nb", "", a);
         doc.AddElement ("item", "c", "nc", "", r);
         return doc;
         }

      [Fact]
      public void BuildTree ()
         {
         Document doc = new Document (m_vf);
         Element root = doc.AddElement ("root", "1", "r", "", null);
         // With a null id the document generates "2". The tab, carriage return and line feed are
         // dropped from the value, leaving "v1".
         Element gen = doc.AddElement ("item", null, "g", "\tv\r\n1", null);
         Element att = doc.AddElement ("item", "x", "x", new Dictionary<string, string> { { "k", "v" } }, "", root);
         // This overload also takes a namespace symbol and a namespace, which adds a "ref p" check
         // after "id n".
         Element ns = doc.AddElement ("p:item", "n", "n", "p", "urn:p", null, "", att);

         Assert.Same (root, doc.Root);
         // The generated id "2" adds no "id" entry, and the root check comes right after the
         // root's own id check.
         Assert.Equal (new[] { "id 1", "root 1", "id x", "id n", "ref p" }, m_vf.Calls);
         Assert.Equal ("2", gen.Id);
         Assert.Equal ("v1", gen.Value);
         Assert.Equal ("v", att.Attributs["k"]);
         Assert.Equal ("p", ns.NamespaceSymble);
         Assert.Equal ("urn:p", ns.Namespace);
         // SubElements is keyed by id in insertion order.
         Assert.Equal (new[] { "2", "x" }, root.SubElements.Keys);

         // an element added without parent hangs under the root
         Assert.Same (root, gen.Parent);
         Assert.Equal ("r\\g", gen.Path.ToString ());
         doc.RemoveElement (gen);
         Assert.False (doc.HasId ("2"));

         // A namespace symbol without a namespace, or a namespace without a symbol, throws
         // LogicalException.
         Assert.Throws<LogicalException> (() => doc.AddElement ("item", "m", "m", "p", null, null, "", root));
         Assert.Throws<LogicalException> (() => doc.AddElement ("item", "m", "m", null, "urn:p", null, "", root));
         }

      [Fact]
      public void EditElementThroughValidator ()
         {
         Element elm = Sample ().GetElementById ("a");
         // Every setter below stores the validator's result, so each stored value comes back
         // upper-cased.
         m_vf.Edit = s => s.ToUpper ();
         elm.Name = "n";
         elm.Value = "v";
         elm.NamespaceSymble = "p";
         elm.Namespace = "urn";
         elm.AddAttribut ("k", "v");
         elm.SetAttribut ("k", "w");
         Assert.Equal (new[] { "N", "V", "P", "URN", "W" },
            new[] { elm.Name, elm.Value, elm.NamespaceSymble, elm.Namespace, elm.Attributs["k"] });

         // Assigning a whole dictionary also runs each value through the validator, so "z" is
         // stored as "Z".
         elm.Attributs = new Dictionary<string, string> { { "z", "z" } };
         Assert.Equal ("Z", Assert.Single (elm.Attributs).Value);
         }

      [Fact]
      public void FindElements ()
         {
         Document doc = Sample ();
         Element r = doc.Root;
         Assert.True (doc.HasId ("b"));
         Assert.False (doc.HasId ("z"));
         Assert.Equal ("b", doc.GetElementById ("b").Id);
         // With false, only the root is matched. Finding nb, two levels down, needs true and the
         // matching class "leaf".
         Assert.Same (r, doc.GetElementByName ("root", false, null));
         Assert.Equal ("b", doc.GetElementByName ("nb", true, "leaf").Id);
         Assert.Null (doc.GetElementByName ("nb", false, "leaf"));
         Assert.Null (doc.GetElementByName ("nb", true, "item"));

         // Element lookups with false search only direct children, so b, under a, is found only
         // with true.
         Assert.Null (r.GetSubElementById ("b", false));
         Assert.Equal ("b", r.GetSubElementById ("b", true).Id);
         Assert.Null (r.GetSubElementByName ("nb", false, "leaf"));
         Assert.Equal ("b", r.GetSubElementByName ("nb", true, "leaf").Id);

         Dictionary<string, Element> found = new Dictionary<string, Element> ();
         r.GetElementsByClass ("leaf", found, false);
         Assert.Empty (found);
         r.GetElementsByClass ("leaf", found, true);
         Assert.Equal (new[] { "b" }, found.Keys);
         // The result dictionary is filled by the caller's call and must not be null.
         Assert.Throws<InvalidArgException> (() => r.GetElementsByClass ("leaf", null, true));
         // The count covers direct children only: a and c.
         Assert.Equal (2, r.GetSubElementCount ());
         }

      [Fact]
      public void RemoveElements ()
         {
         Document doc = Sample ();
         // RemoveElement returns the removed element, and removing a also frees its descendant b's
         // id.
         Assert.Same (doc.Root.SubElements["a"], doc.RemoveElement (doc.GetElementById ("a")));
         Assert.False (doc.HasId ("a") || doc.HasId ("b"));
         Assert.Throws<LogicalException> (() => doc.Root.RemoveElementById ("a"));
         // Removing an element that is no longer present, or that belongs to another document,
         // throws LogicalException.
         Assert.Throws<LogicalException> (() => doc.RemoveElement (Sample ().GetElementById ("c")));

         doc.Root.RemoveAllSubElement ();
         Assert.Equal (0, doc.Root.GetSubElementCount ());
         Assert.False (doc.HasId ("c"));

         doc.RemoveElement (doc.Root);
         Assert.Null (doc.Root);
         Assert.False (doc.HasId ("r"));
         }

      [Fact]
      public void WalkTree ()
         {
         Document doc = Sample ();
         RecordingSerializer s = new RecordingSerializer { Skip = "a" };
         doc.DFSTravel (s.BeginDocumentDelegate (), s.EndDocumentDelegate (), s.BeginElementCallbacker (),
            s.ValueDelegate (), s.EndElementDelegate (), s.ElementLineDelegate (), s);
         // The begin callback returns false for a, so b is never visited, a's value is not
         // reported, and a ends with bypassed set. Element c has no children, so it gets one EL
         // entry in place of BE and EE.
         Assert.Equal (new[] { "BD", "BE r", "BE a", "EE a skipped", "EL c", "EE r", "ED" }, s.Log);

         // A null begin-element callback throws when there are elements to visit, and a null
         // begin-document callback throws in every case.
         Assert.Throws<InvalidArgException> (() => doc.DFSTravel (s.BeginDocumentDelegate (), s.EndDocumentDelegate (),
            null, s.ValueDelegate (), s.EndElementDelegate (), s.ElementLineDelegate (), s));
         Assert.Throws<InvalidArgException> (() => doc.DFSTravel (null, s.EndDocumentDelegate (),
            null, null, null, null, s));

         s.Log.Clear ();
         // An empty document calls only the document callbacks, so the element callbacks may be
         // null.
         new Document (m_vf).DFSTravel (s.BeginDocumentDelegate (), s.EndDocumentDelegate (), null, null, null, null, s);
         Assert.Equal (new[] { "BD", "ED" }, s.Log);
         }

      [Fact]
      public void Serialize ()
         {
         RecordingSerializer s = new RecordingSerializer ();
         Sample ().Serialize (s);
         // With nothing skipped, a reports its value "va" between BE and EE. Elements with empty
         // values, r and c, get no VL entry, and the childless elements b and c get EL.
         Assert.Equal (new[] { "BD", "BE r", "BE a", "VL va", "EL b", "EE a", "EL c", "EE r", "ED" }, s.Log);
         Assert.Throws<InvalidArgException> (() => Sample ().Serialize (null));
         }

      [Fact]
      public void Deserialize ()
         {
         Document doc = Sample ();
         // The previous content is replaced. Row y names parent x, and row z has an empty parent,
         // so it goes under the root.
         doc.Deserialize (new ListDeserializer (
            new[] { "root", "r", "", "root", "" },
            new[] { "item", "x", "r", "nx", "vx" },
            new[] { "leaf", "y", "x", "ny", "" },
            new[] { "item", "z", "", "nz", "" }));
         // The document takes its encoding from the deserializer.
         Assert.Equal (Encoding.UTF8, doc.Encoding);
         Assert.False (doc.HasId ("a"));
         Assert.Equal ("root\\nx\\ny", doc.GetElementById ("y").Path.ToString ());
         Assert.Same (doc.Root, doc.GetElementById ("z").Parent);

         // A lone row that names parent "r", and a row that names parent "q", which no row
         // defined, both throw InputStreamException.
         Assert.Throws<InputStreamException> (() => doc.Deserialize (new ListDeserializer (
            new[] { "item", "x", "r", "nx", "" })));
         Assert.Throws<InputStreamException> (() => doc.Deserialize (new ListDeserializer (
            new[] { "root", "r", "", "root", "" }, new[] { "item", "x", "q", "nx", "" })));
         Assert.Throws<InvalidArgException> (() => doc.Deserialize (null));
         }

      [Fact]
      public void CompareContent ()
         {
         Document doc = Sample ();
         Document other = Sample ();
         // True compares exactly; false ignores case and whitespace around values, so " VA\t"
         // matches "va" and "v\n" matches " V".
         Assert.True (doc.ContentEqualTo (other, true));

         other.GetElementById ("a").Value = " VA\t";
         other.GetElementById ("c").AddAttribut ("k", "v\n");
         doc.GetElementById ("c").AddAttribut ("k", " V");
         Assert.False (doc.ContentEqualTo (other, true));
         Assert.True (doc.ContentEqualTo (other, false));

         other.GetElementById ("a").Value = "vb";
         Assert.False (doc.ContentEqualTo (other, false));
         // The difference two levels down in a makes the roots unequal too, so EqualTo compares
         // whole subtrees.
         Assert.False (doc.Root.EqualTo (other.Root, false));
         other.GetElementById ("c").AddAttribut ("k2", "v");
         // One extra attribute, k2, is enough to make the elements unequal.
         Assert.False (doc.GetElementById ("c").EqualTo (other.GetElementById ("c"), false));

         Assert.False (doc.Root.EqualTo (doc.GetElementById ("a"), false));
         doc.RemoveElement (doc.GetElementById ("c"));
         Assert.False (doc.ContentEqualTo (Sample (), false));
         }

      [Fact]
      public void ElementPath ()
         {
         Document doc = Sample ();
         Assert.Equal ("root\\na\\nb", doc.GetElementById ("b").Path.ToString ());
         doc.GetElementById ("a").Name = "";
         // An empty name anywhere on the chain from the root makes Path null.
         Assert.Null (doc.GetElementById ("b").Path);
         }

      [Fact]
      public void Clear ()
         {
         Document doc = Sample ();
         doc.GenerateReasonableId ();
         doc.Clear ();
         Assert.Null (doc.Root);
         Assert.False (doc.HasId ("a"));
         // Clear also resets IDSeed to 0, after GenerateReasonableId has used it.
         Assert.Equal (0, doc.IDSeed);
         }
      }
   }
