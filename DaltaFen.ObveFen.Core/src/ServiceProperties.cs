/*
 * Holds the session id, error code and terminal serial number as service properties. Each setter
 * stores the value and then pushes it, under its name constant, into the Properties collection
 * built for this instance.
 */
using DaltaFen.Foundation.FiscalPrinterInterface;
using DaltaFen.Foundation.ServiceInterface;
using DaltaFen.Foundation.ServiceMenuInterface.Attributes;

namespace DaltaFen.ObveFen.Core
{
    internal class ServiceProperties
    {
        /// <summary>
        /// Keys passed to UpdateProperty by the setters; each equals the name of its property.
        /// </summary>
        public static readonly string CurrentSessionIdPropertyName = "CurrentSessionId";
        public static readonly string BrisaroDeviceSerialNumberName = "BrisaroDeviceSerialNumber";
        public static readonly string ErrorCodePropertyName = "ErrorCode";

        private int errorCode;
        private int currentSessionId;
        private string brisaroDeviceSerialNumber;

        public ServiceProperties()
        {
            // Built from this instance in the constructor, so the collection exists before any
            // setter can call UpdateProperty.
            properties = Properties.GetServiceProperties<ServiceProperties>(this);

        }

        public Properties properties
        {
            get;
            private set;
        }

        /// <summary>
        /// Идентификатор текущей сессии.
        /// </summary>
        [ServiceProperty("Идентификатор текущей смены")]
        public int CurrentSessionId
        {
            get { return currentSessionId; }
            set
            {
                // The field is set before the update, so the getter and the published value agree.
                currentSessionId = value;
                properties.UpdateProperty(value, CurrentSessionIdPropertyName);
            }
        }

        /// <summary>
        /// Код ошибки
        /// </summary>
        [ServiceProperty("Код ошибки")]
        public int ErrorCode
        {
            get { return errorCode; }
            set
            {
                errorCode = value;
                properties.UpdateProperty(value, ErrorCodePropertyName);
            }
        }

        /// <summary>
        /// Серийный номер терминала
        /// </summary>
        [ServiceProperty("Серийный номер терминала")]
        public string BrisaroDeviceSerialNumber
        {
            get { return brisaroDeviceSerialNumber; }
            set
            {
                // As with the other setters, every assignment is pushed to the collection,
                // including a null or a repeated value.
                brisaroDeviceSerialNumber = value;
                properties.UpdateProperty(value, BrisaroDeviceSerialNumberName);
            }
        }
    }
}
