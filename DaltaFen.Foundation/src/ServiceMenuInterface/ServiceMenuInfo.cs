using System;

namespace DaltaFen.Foundation.ServiceMenuInterface
{
    public class ServiceMenuInfo
    {
        /// <summary>
        ///     Имя сервиса
        /// </summary>
        public string Name;

        /// <summary>
        ///     Версия сервиса
        /// </summary>
        public string Version;

        /// <summary>
        ///     Значение уникальное для одного экземпляра сервера
        /// </summary>
        public string Token;

        /// <summary>
        /// Do not use. Added as DBus requirement
        /// </summary>
        [System.Obsolete("Do not use. Added as DBus requirement")]
        public ServiceMenuInfo()
        {
        }

        public ServiceMenuInfo(string name, string version, string token = "")
        {
            Name = name;
            Version = version;
            Token = token;
        }

        public override string ToString()
        {
            return "{0}, v{1}".F(Name, Version);
        }
    }
}
