using System;

namespace ZwBase
   {
   /// <summary>
   /// thrown when an operation breaks the logic of the document object model
   /// </summary>
   public class LogicalException : Exception
      {
      /// <summary>
      /// The message is prefixed with where it failed: class "A", method "B" and text "t" give
      /// "A.B: t".
      /// </summary>
      public LogicalException (string className, string method, string message)
         : base (className + "." + method + ": " + message) { }
      }

   /// <summary>
   /// thrown when an argument is null or out of range
   /// </summary>
   public class InvalidArgException : Exception
      {
      public InvalidArgException (string className, string method, string message)
         : base (className + "." + method + ": " + message) { }
      }

   /// <summary>
   /// thrown when the input stream of a deserializer holds wrong data
   /// </summary>
   public class InputStreamException : Exception
      {
      public InputStreamException (string className, string method, string message)
         : base (className + "." + method + ": " + message) { }
      }
   }
