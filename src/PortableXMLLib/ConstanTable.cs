/*
 * Holds the string pieces used to build XML text (tag brackets, quotes, the id and name attribute
 * prefixes, the declaration start and end) and a table of indent strings. Static readonly fields
 * are initialized in textual order, so s_strXMLHMark, s_strXMLTMark, the tab strings and s_strTabs
 * must stay below the fields they concatenate; moved above them, they would read null, which
 * concatenates as an empty string.
 */
namespace ZwXML
   {
   public static class Constan
      {
      /// <summary>
      /// Must equal the number of entries in s_strTabs, which holds indents of 0 to 10 tabs.
      /// </summary>
      public const int s_iTabArrLength = 11;

      public static readonly string s_strID = "id";
      public static readonly string s_strNAME = "name";
      public static readonly string s_strId = "id=\"";
      public static readonly string s_strDQuotation = "\"";
      public static readonly string s_strDQuotationWithSpace = "\" ";
      public static readonly string s_strName = "name=\"";
      public static readonly string s_strEqual = "=";
      public static readonly string s_strLt = "<";
      public static readonly string s_strGt = ">";
      public static readonly string s_strLSlash = "/";
      public static readonly string s_strEndLtSlash = "</";
      public static readonly string s_strEndGtSlash = "/>";
      public static readonly string s_strSpace = " ";
      public static readonly string s_strNewLine = "\n";
      public static readonly string s_strXML = "xml";
      public static readonly string s_strQuestion = "?";
      public static readonly string s_strVersion = "version=\"1.0\"";
      public static readonly string s_strEncoding = "encoding=\"";
      public static readonly string s_strXMLNS = "xmlns";
      public static readonly string s_strColon = ":";
      public static readonly string s_strPathSpliter = "\\";
      /// <summary>
      /// Opens a declaration as "&lt;?xml version="1.0"" without closing it, so s_strEncoding and
      /// the encoding name can be appended before s_strXMLTMark closes it with " ?&gt;".
      /// </summary>
      public static readonly string s_strXMLHMark = s_strLt + s_strQuestion + s_strXML + s_strSpace + s_strVersion;
      public static readonly string s_strXMLTMark = s_strSpace + s_strQuestion + s_strGt;
      public static readonly string s_strTab = "\t";

      public static readonly string s_strDTab = s_strTab + s_strTab;
      public static readonly string s_strTTab = s_strTab + s_strTab + s_strTab;
      public static readonly string s_str4Tab = s_strTTab + s_strTab;
      public static readonly string s_str5Tab = s_str4Tab + s_strTab;
      public static readonly string s_str6Tab = s_str5Tab + s_strTab;
      public static readonly string s_str7Tab = s_str6Tab + s_strTab;
      public static readonly string s_str8Tab = s_str7Tab + s_strTab;
      public static readonly string s_str9Tab = s_str8Tab + s_strTab;
      public static readonly string s_str10Tab = s_str9Tab + s_strTab;

      /// <summary>
      /// Index n gives a string of n tab characters, so s_strTabs[0] is empty and s_strTabs[3] is
      /// three tabs; an index above 10 throws IndexOutOfRangeException.
      /// </summary>
      public static readonly string[] s_strTabs = new string[s_iTabArrLength] { "", s_strTab, s_strDTab, s_strTTab, s_str4Tab, s_str5Tab, s_str6Tab, s_str7Tab, s_str8Tab, s_str9Tab, s_str10Tab };
      }
   }
