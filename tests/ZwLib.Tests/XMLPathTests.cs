/*
 * Tests XMLPath, which parses a path into segments, edits copies of it, steps through segments
 * with a cursor and compares paths.
 */
using System;
using System.Collections.Generic;
using Xunit;
using ZwBase;
using ZwXML;

namespace ZwLib.Tests
   {
   public class XMLPathTests
      {
      [Fact]
      public void ParseAndEdit ()
         {
         // Both slash forms separate segments, outer separators are dropped, and ToString joins
         // segments with backslashes.
         XMLPath path = new XMLPath ("/a/b\\c/");
         Assert.Equal ("a\\b\\c", path.ToString ());
         Assert.Equal (3, path.Depth);
         // Each Remove method returns a new path; the original keeps all 3 segments.
         Assert.Equal ("a\\b", path.RemoveLast ().ToString ());
         Assert.Equal ("b\\c", path.RemoveFirst ().ToString ());
         Assert.Equal ("a\\c", path.RemoveAt (1).ToString ());
         Assert.Equal (3, path.Depth);
         Assert.Equal ("c", path.GetLast ());
         Assert.Equal ("a", path.GetFirst ());
         Assert.Equal ("b", path.GetAt (1));
         Assert.Throws<InvalidArgException> (() => path.GetAt (3));
         Assert.Throws<InvalidArgException> (() => path.RemoveAt (-1));
         Assert.Throws<LogicalException> (() => new XMLPath ("").GetFirst ());
         Assert.Throws<LogicalException> (() => new XMLPath ("").GetLast ());
         Assert.Throws<LogicalException> (() => new XMLPath ("").RemoveFirst ());
         }

      [Fact]
      public void SequenceAndCompare ()
         {
         XMLPath path = new XMLPath ("a\\b");
         // Next returns the segment at the cursor and advances it, returning null once past the
         // end.
         Assert.Equal ("a", path.Next ());
         Assert.Equal ("b", path.Current ());
         Assert.Equal ("b", path.Next ());
         Assert.Null (path.Next ());
         path.ResetSequence ();
         Assert.Equal ("a", path.Current ());

         // The comparison ignores case but needs equal depth, checked in both directions.
         Assert.True (path.IsEqualTo (new XMLPath ("A/B")));
         Assert.False (path.IsEqualTo (new XMLPath ("a/c")));
         Assert.False (path.IsEqualTo (new XMLPath ("a")));
         Assert.False (new XMLPath ("a").IsEqualTo (path));

         path.Path = new List<string> { "x", "y", "z" };
         Assert.Equal ("x\\y\\z", path.ToString ());
         Assert.Equal ("x", path.Next ());
         // Setting Path resets the cursor, and an empty segment throws InvalidOperationException.
         Assert.Throws<InvalidOperationException> (() => path.Path = new List<string> { "x", "" });
         }
      }
   }
