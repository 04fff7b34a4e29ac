/*
 * Reads and writes string values under registry keys in the LocalMachine and CurrentUser hives,
 * offering the same five operations for each hive.
 */
namespace DaltaFen.Foundation.Common.Infrastructure
{
    public interface ISystemRegistry
    {
        bool IsKeyExistsInLocalMachine(string keyName);

        string GetValueFromLocalMachine(string keyName, string valueName, string @default);

        string[] GetValuesFromLocalMachine(string keyName);

        void SetValueToLocalMachine(string keyName, string valueName, string value);

        /// <summary>
        /// The delete methods name a value to remove within keyName.
        /// </summary>
        void DeleteValueFromLocalMachine(string keyName, string value);

        bool IsKeyExistsInCurrentUser(string keyName);

        string GetValueFromCurrentUser(string keyName, string valueName, string @default);

        string[] GetValuesFromCurrentUser(string keyName);

        void SetValueToCurrentUser(string keyName, string valueName, string value);

        void DeleteValueFromCurrentUser(string keyName, string value);
    }
}
