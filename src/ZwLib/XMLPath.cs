/*
 * Holds a path as a list of segment strings, parsed from text that uses backslash or slash as
 * separators, and renders it back joined with backslashes. The text form is cached until the
 * segments are replaced. A separate cursor lets callers step through segments with Current and
 * Next, and ResetSequence rewinds it. The Remove methods return a new path and leave this path's
 * segments as they are.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZwBase;

namespace ZwXML
   {
   public class XMLPath : IDisposable
      {
      private List<string> m_path;  // container of the path node
      private int m_idx;            // sequence item index
      private string m_tostring;

      /// <summary>
      /// default construction
      /// </summary>
      public XMLPath () { m_path = new List<string> (); }


      /// <summary>
      /// constructed by a path string with the characters of '\\' and
      /// mustn't be an empty string
      /// </summary>
      /// <param name="path"></param>
      public XMLPath (string path) { SetPath (path); }


      /// <summary>
      /// The setter copies the list, rejecting null or empty segments, rewinds the cursor and drops
      /// the cached text; null clears the path so Depth becomes 0.
      /// </summary>
      public List<string> Path
         {
         protected get
            {
            if (m_path == null)
               m_path = new List<string> ();
            return m_path;
            }
         set
            {
            if (value == null)
               {
               m_path = null;
               return;
               }

            if (m_path == null)
               m_path = new List<string> ();
            else
               m_path.Clear ();

            int cnt = value.Count;

            for (int idx = 0; idx < cnt;)
               {
               if (string.IsNullOrEmpty (value[idx]))
                  throw new InvalidOperationException ("null or empty path string");
               m_path.Add (value[idx++]);
               }

            ResetSequence ();
            m_tostring = null;
            }
         }


      public int Depth { get { return m_path == null ? 0 : m_path.Count; } }


      /// <summary>
      /// Slashes become backslashes and outer separators are trimmed before splitting. Example:
      /// "/a/b/" becomes "a\b" and the segments a and b. A null or empty string leaves no segments;
      /// if no list existed yet, m_path stays null and RemoveAt and GetAt then throw
      /// LogicalException.
      /// </summary>
      public void SetPath (string path)
         {
         m_tostring = null;
         m_idx = 0;
         if (m_path != null)
            m_path.Clear ();

         // maybe it's an empty path string
         if (string.IsNullOrEmpty (path))
            return;
         path = path.Replace ('/', '\\');
         path = path.Trim ('\\');
         string[] strs = path.Split ('\\');

         m_path = new List<string> ();
         for (int idx = 0; idx < strs.Length; idx++)
            m_path.Add (strs[idx]);
         }


      /// <summary>
      /// The joined text is computed once and cached in m_tostring until the segments are replaced.
      /// </summary>
      public override string ToString ()
         {
         if (m_tostring == null)
            {
            if (m_path == null || m_path.Count <= 0)
               return string.Empty;

            StringBuilder sb = new StringBuilder ();

            for (int idx = 0; idx < m_path.Count; idx++)
               {
               sb.Append (m_path[idx]);
               sb.Append ("\\");
               }

            m_tostring = sb.ToString ().Trim ('\\');
            }
         return m_tostring;
         }

      /// <summary>
      /// remove the last path item and output the others
      /// maybe the result path is a null or zero length path
      /// </summary>
      /// <returns></returns>
      public XMLPath RemoveLast ()
         {
         // On an empty path Depth - 1 is -1, so RemoveAt throws its out-of-range exception, or
         // LogicalException when no list exists.
         return RemoveAt (Depth - 1);
         }

      public XMLPath RemoveFirst ()
         {
         return RemoveAt (0);
         }

      /// <summary>
      /// Example: for a\b\c with idx 1 the returned path is a\c.
      /// </summary>
      public XMLPath RemoveAt (int idx)
         {
         if (m_path == null)
            throw new LogicalException (GetType ().FullName, "RemoveAt", "try to modify a empty xml path");
         if (idx < 0 || idx >= m_path.Count)
            throw new InvalidArgException (GetType ().FullName, "RemoveAt", "index is out of range");

         XMLPath result = new XMLPath ();
         for (int i = 0; i < m_path.Count; i++)
            {
            if (i != idx)
               result.m_path.Add (m_path[i]);
            }
         m_tostring = null;

         return result;
         }


      public string GetLast ()
         {
         return GetAt (Depth - 1);
         }

      public string GetFirst ()
         {
         return GetAt (0);
         }

      public string GetAt (int idx)
         {
         if (m_path == null)
            throw new LogicalException (GetType ().FullName, "GetAt", "try to modify a empty xml path");
         if (idx < 0 || idx >= m_path.Count)
            throw new InvalidArgException (GetType ().FullName, "GetAt", "index is out of range");
         return m_path[idx];
         }

      #region sequence operation

      public void ResetSequence ()
         {
         m_idx = 0;
         }

      /// <summary>
      /// get the current sequnece item
      /// </summary>
      /// <returns></returns>
      public string Current ()
         {
         if (m_idx >= Path.Count)
            return null;
         return Path[m_idx];
         }


      /// <summary>
      /// Returns the item at the cursor and then advances it; for a, b successive calls give a, b,
      /// then null.
      /// </summary>
      public string Next ()
         {
         if (m_idx >= Path.Count)
            return null;
         return Path[m_idx++];
         }

      #endregion


      /// <summary>
      /// Segments are compared case-insensitively in the current culture, and both paths must have
      /// the same number of segments.
      /// </summary>
      public bool IsEqualTo (XMLPath path)
         {
         if (m_path == null)
            {
            if (path.m_path == null)
               return true;
            return false;
            }

         if (path.m_path == null)
            return false;

         for (int i = 0; i < m_path.Count; i++)
            {
            if (i >= path.m_path.Count)
               return false;
            if (!m_path[i].Equals (path.m_path[i], StringComparison.CurrentCultureIgnoreCase))
               return false;
            }

         return m_path.Count == path.m_path.Count;
         }


      public void Dispose ()
         {
         Dispose (true);
         GC.SuppressFinalize (this);
         }

      protected virtual void Dispose (bool disposing)
         {
         if (disposing)
            {
            if (m_path != null)
               m_path.Clear ();
            m_path = null;
            }
         }
      }
   }
