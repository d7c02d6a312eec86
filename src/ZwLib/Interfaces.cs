/*
 * Contracts that Document and Element call into: validators whose Verify methods return the value
 * actually stored, a factory that creates those validators on first use, and a serializer that
 * supplies the callbacks for Document.Serialize.
 */
using System;
using System.Text;
using ZwBase;

namespace ZwXML
   {
   /// <summary>
   /// element value validator's interface 
   /// </summary>
   public interface IElementValidator
      {
      string VerifyClass (string cls);
      string VerifyNameModify (string name);
      string VerifyValueModify (string value);
      string VerifyAttribut (string att, string value);
      /// <summary>
      /// Returns the element that the parent then stores under the new element's id.
      /// </summary>
      Element VerifyAddElement (Element parent, Element newElm);
      string VerifyAddAttribut (string att, string value);
      Element VerifyParentModify (Element parent);


      string VerifyNamespaceSymble (string nsSymble);
      string VerifyNamespace (string ns);
      string VerifyNamespaceReference (string nsr);
      }

   public interface IDocumentValidator
      {
      /// <summary>
      /// Document.AddElement calls it only for non-null ids and keeps the returned string as the
      /// id.
      /// </summary>
      string VerifyId (string id);
      Element VerifyRootElement (Element elm);
      }

   public interface ISerializer : IDisposable
      {
      bool IsWritingStarted { get; }

      Document.BeginDocumentCallbacker BeginDocumentDelegate ();
      Document.EndDocumentCallbacker EndDocumentDelegate ();
      Document.BeginElementCallbacker BeginElementCallbacker ();
      Document.ValueCallbacker ValueDelegate ();
      Document.EndElementCallbacker EndElementDelegate ();
      Document.ElementLineCallbacker ElementLineDelegate ();
      
      Encoding Encoding { get; set; }

      void Flush ();

      void Close ();

      TerminalType Terminal { get; }

      bool IsContainer { get; }

      bool OutputID { get; set; }
      }

   /// <summary>
   /// interface of validator factory
   /// </summary>
   public interface IValidatorFactory
      {
      /// <summary>
      /// Called at most once per element, on its first validated change, with the element's own
      /// document.
      /// </summary>
      IElementValidator CreateElementValidator (Element elm, Document doc);
      IDocumentValidator CreateDocumentValidator (Document doc);
      }
   }
