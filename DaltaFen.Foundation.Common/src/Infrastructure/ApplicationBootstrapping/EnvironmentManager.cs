/*
 * Loads an XML file and copies each child element of its root into a process environment variable
 * named root.child. References such as %VAR% in the element text are expanded first.
 * EnvironmentManagerException is thrown if the file is missing or has no root element.
 */
using System;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;

namespace DaltaFen.Foundation.Common.Infrastructure.ApplicationBootstrapping
{
	public class EnvironmentManager
	{
		private readonly string configPath;
		private readonly IFileSystem fs = new FileSystem();

		public EnvironmentManager(string configPath)
		{
			Contract.Requires(configPath != null);

			this.configPath = configPath;
		}

		public void SetVariables()
		{
			if (!fs.Exists(configPath))
			{
				throw new EnvironmentManagerException("Product config file not found. Path [" + configPath + "]");
			}

			XmlDocument doc = fs.OpenXml(configPath);
			if (doc.DocumentElement == null)
			{
				throw new EnvironmentManagerException("Document root element is null");
			}
			
			XmlElement root = doc.DocumentElement;
			foreach (var element in root.ChildNodes.OfType<XmlElement>())
			{
				// For example, <Product><Name>X</Name></Product> sets Product.Name to X, which is
				// the key ApplicationEnvironment reads.
				string varName = root.Name + "." + element.Name;
				// Expansion sees variables set by earlier elements in this loop, so an element can
				// refer to one above it but not to one below it.
				string varValue = Environment.ExpandEnvironmentVariables(element.InnerText);

				Environment.SetEnvironmentVariable(varName, varValue);
			}
		}
	}

	[Serializable]
	public class EnvironmentManagerException : Exception
	{
		public EnvironmentManagerException() {}
		public EnvironmentManagerException(string message) : base(message) {}
		public EnvironmentManagerException(string message, Exception inner) : base(message, inner) {}
		protected EnvironmentManagerException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
