#region Using Directives

using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

#endregion

namespace Evvovik.Sidexis.Business.Common.Contracts.Exceptions
{
   /// <summary>
   /// Exception for the Sidexis-Device
   /// </summary>
   public class SidexisDeviceException : Exception
   {
      /// <summary>
      /// These are null and 0 when a constructor without category and code is used. No value is
      /// checked, so any string or number is accepted.
      /// </summary>
      private String _errorNamespace;
      private Int32 _errorNumber;

      /// <summary>
      /// Constructor
      /// </summary>
      public SidexisDeviceException( String message )
         : base( message )
      {
      }

      /// <summary>
      /// Constructor
      /// </summary>
      /// <param name="message">Error message</param>
      /// <param name="errorNamespace">Namespace to error message</param>
      /// <param name="errorNumber">Error number</param>
      public SidexisDeviceException( String message, String errorNamespace, Int32 errorNumber )
         : base( message )
      {
         _errorNamespace = errorNamespace;
         _errorNumber = errorNumber;
      }

      /// <summary>
      /// Constructor
      /// </summary>
      /// <param name="message">Error message</param>
      /// <param name="innerException">Exception. Used when you catch an exception and throw new one.</param>
      public SidexisDeviceException( String message, Exception innerException )
         : base( message, innerException )
      {
      }

      /// <summary>
      /// Constructor
      /// </summary>
      /// <param name="message">Error message</param>
      /// <param name="innerException">Exception. Used when you catch an exception and throw new one.</param>
      /// <param name="errorNamespace">Namespace to error message</param>
      /// <param name="errorNumber">Error number</param>
      public SidexisDeviceException( String message, Exception innerException, String errorNamespace, Int32 errorNumber )
         : base( message, innerException )
      {
         _errorNamespace = errorNamespace;
         _errorNumber = errorNumber;
      }

      /// <summary>
      /// Constructor
      /// </summary>
      [SecurityPermission( SecurityAction.Demand, SerializationFormatter = true )]
      protected SidexisDeviceException( SerializationInfo info, StreamingContext context )
         : base( info, context )
      {
         // These keys must match the names written in GetObjectData. GetValue throws a
         // SerializationException when a key is absent, so data written without these two entries
         // cannot be read back.
         _errorNamespace = (String) info.GetValue( "ErrorNamespace", typeof( String ) );
         _errorNumber = (Int32) info.GetValue( "ErrorNumber", typeof( Int32 ) );
      }

      /// <summary>
      /// Namespace to error message
      /// </summary>
      public String ErrorNamespace
      {
         get { return _errorNamespace; }
         set { _errorNamespace = value; }
      }

      /// <summary>
      /// Error number for ErrorNamespace
      /// </summary>
      public Int32 ErrorNumber
      {
         get { return _errorNumber; }
         set { _errorNumber = value; }
      }

      /// <summary>
      /// Sets the SerializationInfo with information about the exception.
      /// </summary>
      [SecurityPermission( SecurityAction.Demand, SerializationFormatter = true )]
      public override void GetObjectData( SerializationInfo info, StreamingContext context )
      {
         // The base call must stay, because it writes the message, inner exception and stack
         // trace. Without it, only the two extra fields would survive between processes.
         base.GetObjectData( info, context );

         // Both values are always written, even when unset. A null namespace round-trips as null
         // and an unset number as 0.
         info.AddValue( "ErrorNamespace", _errorNamespace );
         info.AddValue( "ErrorNumber", _errorNumber );
      }
   }
}
