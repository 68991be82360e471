/*
 * An exception that carries one of the listed category codes together with its own message text.
 */
using System;

namespace TypesLib {
    public class ClassGlobalException : Exception {
        public enum ExceptionType {
            NONE = 0,
            FIELDS_VALIDATING_FAIL,
            IN_ADD_MODE_TRY_TO_OVERIDE_EXISTING_RECORD,
            IN_EDIT_MODE_TRY_TO_ADD_NEW_RECORD,
            NAME_NOT_UNIQUE,
            INDEX_NOT_UNIQUE,
            OTHER,
            // names used by ControlsDataExchange
            AlreadyExists = IN_ADD_MODE_TRY_TO_OVERIDE_EXISTING_RECORD,
            DoesNotExists = IN_EDIT_MODE_TRY_TO_ADD_NEW_RECORD,
            // names used by MainWindow
            ITEM_EXISTS = IN_ADD_MODE_TRY_TO_OVERIDE_EXISTING_RECORD,
            WARN_ADD_IN_EDIT = IN_EDIT_MODE_TRY_TO_ADD_NEW_RECORD,
            WARN_VALIDATION = FIELDS_VALIDATING_FAIL,
            DUPLICITE_NAME = NAME_NOT_UNIQUE,
            DUPLICITE_INDEX = INDEX_NOT_UNIQUE
        }

        private ExceptionType m_ExType;
        private string m_ExMessgae;

        public ClassGlobalException.ExceptionType ExType {
            get { return m_ExType; }
        }

        public String ExMessgae {
            get { return m_ExMessgae; }
        }

        /// <summary>
        /// The message is not passed to the Exception base, so Message returns the default text and
        /// the supplied text is read through ExMessgae.
        /// </summary>
        public ClassGlobalException(ExceptionType type, String message) {
            m_ExType = type;
            m_ExMessgae = message;
        }
    }
}
