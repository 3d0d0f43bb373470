using System.Text;
using System.Xml.Serialization;
using System.Globalization;
using System.IO;

namespace Brimerel.Automation.Motion.Framework
{
    /// <summary>
    /// Error status of a moving device. Serialize and Deserialize use a line-based text format in
    /// which the exception, when present, follows as XML.
    /// </summary>
    public struct MoverErrorState
    {
        #region cache
        /// <summary>
        /// Shared by all instances because building an XmlSerializer is costly.
        /// </summary>
        private static XmlSerializer exceptionCarrierSerializer = new XmlSerializer(typeof(ExceptionCarrier));
        #endregion
        #region fields
        private int errorsInProgress;
        private int recoveryLevel;
        private bool isRecoverable;

        private ExceptionCarrier errorExceptionCarrier;
        private System.Exception errorException;
        #endregion
        #region accessors
        public int ErrorsInProgress
        {
            get { return errorsInProgress; }
            set { errorsInProgress = value; }
        }
        public int RecoveryLevel
        {
            get { return recoveryLevel; }
            set { recoveryLevel = value; }
        }
        public bool IsRecoverable
        {
            get { return isRecoverable; }
            set { isRecoverable = value; }
        }
        [XmlIgnore]
		public System.Exception ErrorException 
        {
            get
            {
                // Deserialize sets only the carrier, so the exception is rebuilt from it on first
                // read and kept from then on.
                if (errorException == null && ErrorExceptionCarrier != null)
                {
                    errorException = ErrorExceptionCarrier.GetException();
                }
                return errorException;
            }
            set
            {
                // Keeps the exception and its carrier in step. Null clears both.
                if (value == null)
                {
                    errorException = null;
                    ErrorExceptionCarrier = null;
                }
                else
                {
                    errorException = value;
                    ErrorExceptionCarrier = new ExceptionCarrier(value);
                }
            }
        }
        public ExceptionCarrier ErrorExceptionCarrier
        {
            get { return errorExceptionCarrier; }
            set { errorExceptionCarrier = value; }
        }
        #endregion
        #region operators
        /// <summary>  Indicates whether a specified <see cref="MoverErrorState"/> object is equal to this instance. </summary>
        /// <remarks>  Two <see cref="MoverErrorState"/> objects are equal if and only if their componentes are equal. </remarks>
        public static bool operator ==(MoverErrorState a, MoverErrorState b)
        {
            // Exceptions are compared by reference, not by content.
            return a.ErrorsInProgress == b.ErrorsInProgress && a.RecoveryLevel == b.RecoveryLevel && a.IsRecoverable == b.IsRecoverable && a.ErrorException == b.ErrorException;
        }

        /// <summary>  Indicates whether a specified <see cref="MoverErrorState" />  object is not equal to this instance. </summary>
        /// <remarks>  Two <see cref="MoverErrorState" /> objects are unequal if any of their components are not equal. </remarks>
        public static bool operator !=(MoverErrorState a, MoverErrorState b)
        {
            return !(a == b);
        }
        /// <summary>  Indicates whether this instance is equal to a specified object. </summary>
        public override bool Equals(object obj)
        {
            if (null == obj || this.GetType() != obj.GetType())
            {
                return false;
            }
            else
            {
                return (MoverErrorState)obj == this;
            }

        }
        /// <summary>  Returns the hash code for this instance. </summary>
        /// <remarks>  The hash code is the exclusive or of the hash codes of components. </remarks>
        public override int GetHashCode()
        {
            return this.ErrorsInProgress.GetHashCode() ^ this.RecoveryLevel.GetHashCode() ^ this.IsRecoverable.GetHashCode() ^ (this.ErrorExceptionCarrier == null ? 0 : this.ErrorExceptionCarrier.GetHashCode());
        }
        #endregion
        #region serialization
        /// <summary>
        /// Header line example: 2 errors, level 1, recoverable gives "{ 2 1 True }". With an
        /// exception the line is "{ 2 1 True } :" and the XML follows.
        /// </summary>
        public void Serialize(TextWriter writer){
            StringBuilder toString = new StringBuilder();
            toString.Append("{ ");
            toString.Append(errorsInProgress.ToString(System.Globalization.CultureInfo.InvariantCulture));
            toString.Append(" ");
            toString.Append(recoveryLevel.ToString(System.Globalization.CultureInfo.InvariantCulture));
            toString.Append(" ");
            toString.Append(isRecoverable.ToString(System.Globalization.CultureInfo.InvariantCulture));
            toString.Append(" }");
            // The trailing ":" is the only sign to Deserialize that XML comes after the header.
            if (errorExceptionCarrier != null) {
                toString.Append(" :");
            }
            writer.WriteLine(toString.ToString());

            //exception is multi-line, always last 
            if (errorExceptionCarrier != null) {
                exceptionCarrierSerializer.Serialize(writer, errorExceptionCarrier);
                // Ends the XML with a newline so that whatever is written next starts on its own
                // line.
                writer.WriteLine();
            }
        }


        /// <summary>
        /// The header is split on single spaces, so the spacing written by Serialize must be kept
        /// exactly. That gives 5 tokens, or 6 when ":" is present.
        /// </summary>
        public void Deserialize(TextReader reader){
            string line = reader.ReadLine();
            string[] tokens = line.Split(' ');
            const NumberStyles style = NumberStyles.Integer;
            bool valid =
                (tokens.Length == 5 || tokens.Length == 6)&&
                tokens[0] == "{"&&
                tokens[4] == "}" &&
                (tokens.Length != 6 || tokens[5] == ":") &&
                int.TryParse(tokens[1], style, CultureInfo.InvariantCulture, out errorsInProgress) &&
                int.TryParse(tokens[2], style, CultureInfo.InvariantCulture, out recoveryLevel) &&
                bool.TryParse(tokens[3], out isRecoverable); 

            // The fields may already hold values parsed before the failing token when this throws.
            if (!valid) {
                throw new System.FormatException(Resources.deserializationFailed); 
            }

            errorException = null;
            errorExceptionCarrier = null;
            if (tokens.Length == 6) {
                 // Reads the XML lines after the header up to the root's closing tag, so that what
                 // the reader holds after the XML is left for the next reader.
                 StringBuilder xml = new StringBuilder();
                 string xmlLine;
                 do {
                     xmlLine = reader.ReadLine();
                     xml.AppendLine(xmlLine);
                 } while (xmlLine != null && xmlLine != "</ExceptionCarrier>");
                 errorExceptionCarrier = (ExceptionCarrier) exceptionCarrierSerializer.Deserialize(new StringReader(xml.ToString())); 
            }

        }
        #endregion
    }
}
