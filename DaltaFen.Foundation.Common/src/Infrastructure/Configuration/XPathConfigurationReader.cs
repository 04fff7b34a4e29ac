/*
 * Reads single values from one section of the running executable's configuration file with XPath.
 * The constructor fails if the file or the section is missing. It parses the raw XML of the
 * section once and keeps a navigator placed on the section's element, and each query is then
 * evaluated against that navigator.
 */
using System.Configuration;
using System.IO;
using System.Xml;
using System.Xml.XPath;

namespace DaltaFen.Foundation.Common.Infrastructure.Configuration
{
    /// <summary>
    /// Класс для чтения параметров из выделенной XPath секции конфигурационного файла
    /// </summary>
    public class XPathConfigurationReader
    {
        private readonly XPathNavigator sectionNavigator;

        public XPathConfigurationReader(string configurationSectionName)
        {
            System.Configuration.Configuration configuration = System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            if (!configuration.HasFile)
            {
                throw new ConfigurationErrorsException("Не найден .config файл приложения '" + configuration.FilePath + "'");
            }

            ConfigurationSection section = configuration.GetSection(configurationSectionName);
            if (section == null)
            {
                throw new ConfigurationErrorsException("Секция конфигурации с именем '" + configurationSectionName + "' не найдена в конфигурационном файле приложения '" + configuration.FilePath + "'");
            }

            // DTD processing is prohibited and no resolver is set, so the section's XML cannot
            // declare a DTD or load external entities.
            var sectionDocument = new XPathDocument(XmlReader.Create(
                new StringReader(section.SectionInformation.GetRawXml() ?? ConfigurationFetcher.ReadSectionXml(configuration.FilePath, configurationSectionName)),
                new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }));
            XPathNavigator sectionDocumentNavigator = sectionDocument.CreateNavigator();

            sectionNavigator = GetSectionNavigator(sectionDocumentNavigator);
        }

        private static XPathNavigator GetSectionNavigator(XPathNavigator sectionDocumentNavigator)
        {
            // A new navigator starts at the document root. Moving it to the first child places it
            // on the section element, so XPaths given to ReadParameterByXPath are relative to that
            // element, for example "add/@value".
            sectionDocumentNavigator.MoveToFirstChild();
            return sectionDocumentNavigator;
        }

        /// <summary>
        /// Чтение параметра из секции конфигурационного файла по XPath
        /// </summary>
        /// <param name="parameterXPathInsideSection">XPath выделяющий параметр внутри секции конфигурационного файла</param>
        /// <returns>Значение найденного параметра</returns>
        public string ReadParameterByXPath(string parameterXPathInsideSection)
        {
            XPathExpression parameterXPathExpression = sectionNavigator.Compile(parameterXPathInsideSection);
            // A node-set query returns the string value of its first matching node. For example,
            // "item/@key" yields the text of the first such attribute; a query matching no node throws.
            if (parameterXPathExpression.ReturnType == XPathResultType.NodeSet)
            {
                XPathNodeIterator nodeIterator = sectionNavigator.Select(parameterXPathExpression);
                if (!nodeIterator.MoveNext())
                {
                    throw new ConfigurationErrorsException("Параметр '" + parameterXPathInsideSection + "' не найден в секции конфигурации");
                }

                return nodeIterator.Current.ToString();
            }

            // Other results, such as numbers or booleans, are converted with ToString. For
            // example, "count(item)" over three items gives "3".
            return sectionNavigator.Evaluate(parameterXPathExpression).ToString();
        }
    }
}
