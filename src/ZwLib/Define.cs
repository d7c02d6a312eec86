using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZwXML
   {
    /// <summary>
    /// Deserializer source type
    /// </summary>
    public enum TerminalType : int
       {
       TXTFile = 0,      // a styles file which like a widnow .ini
       XMLFile = 1,      // general purple of a XML file
       INIFile = 2,       // confirm with the standread of a .ini file 
       MenuFile = 3,     // a information file which described a resource menu
       ZipFile = 4,      // zip file 

       SystemRegister = 5, // window register source
       TextControl = 6,    // a text edit control, such as rich edit control
       VSOutput = 7,        // to specail visual studio 
       SerialPort = 8,     // com port of pc
       Ethernet = 9,       // net port
       Container = 10,      // a deserializer wrapper, act as a container for 
                           // enbraced all deserializer form; i.e.XML data were
                           // be built step by step, action like input stream but
                           // serve as output. It play a important role
                           // for continuous reation of document. like .ini file 
                           // i.e. .simplexml + .style file

       Other = 11         // other unkown source

       }

   /// <summary>
   /// deserializer's interface 
   /// </summary>
   public interface IDeserializer : IDisposable
      {
      /// <summary>
      /// Document.Deserialize copies this into the document before it reads any element.
      /// </summary>
      System.Text.Encoding Encoding { get; }

      string Version { get; }

      /// <summary>
      /// Document.Deserialize checks this before every ReadNextElement call and stops once it is
      /// true. A read that yields a null cls adds nothing, and a non-empty parentId must name an
      /// element read earlier.
      /// </summary>
      bool IsEOS { get;  }

      TerminalType Terminal { get; }

      bool IsContainer { get;  }

      IDeserializer Parent { get; set; }

      #region functions

      string RootID { get; }

      /// <summary>
      /// read an element inforamtion from input stream
      /// </summary>
      /// <param name="cls">class attribute</param>
      /// <param name="id">id attribute</param>
      /// <param name="parentId"></param>
      /// <param name="name">name value</param>
      /// <param name="nssymble">namespace symble</param>
      /// <param name="ns">namespace value</param>
      /// <param name="atts">other attributes</param>
      /// <param name="value">element value</param>
      void ReadNextElement (Document doc, out string cls, out string id, out string parentId,
         out string name, out string nssymble, out string ns,
         out Dictionary<string, string> atts, out string value);

      void Close ();

      #endregion
      }
   }
