namespace DaltaFen.ObveFen.Core.Controller {
    using System;

    /**
     * Интерфейс серверного соединения.
     */
    public interface IServerConnection : IDisposable {
        /** Установить соединение с сервером.*/
        void Connect();

        /** Отправить данные на сервер. */
        void Send(byte[] data);

        /** Вычитать данные с сервера. */
        byte[] Read(int count);

        /** Проверить есть ли данные для выгрузки с сервера. */
        bool IsDataAvailable();

        /** Проверить доступность коннекта с сервером. */
        bool IsConnected();
    }
}
