// Stand-in for Windows' WMI (System.Management), for machines without it; not part of the program.
// Mono's System.Management only throws NotImplementedException, so where the program is not built on Windows
// these classes take its place, with just what Form1 calls. The instances come from a repository file named by
// the environment variable WMI_REPOSITORY: XML, one element per instance, named by its class, its properties
// as attributes, e.g. <Instances><CIM_PotsModem Name="..." Status="OK" /></Instances>.
using System;
using System.Collections.Generic;
using System.Xml;

namespace System.Management
{
	public class SelectQuery
	{
		public readonly string ClassName;

		public SelectQuery(string className)
		{
			ClassName = className;
		}
	}

	public class ManagementObjectSearcher
	{
		private SelectQuery query;

		public ManagementObjectSearcher(SelectQuery query)
		{
			this.query = query;
		}

		/// <summary>
		/// The instances of the class queried.
		/// </summary>
		public List<ManagementObject> Get()
		{
			List<ManagementObject> instances = new List<ManagementObject>();
			string repository = Environment.GetEnvironmentVariable("WMI_REPOSITORY");
			if (string.IsNullOrEmpty(repository) || !System.IO.File.Exists(repository))
				return instances;
			XmlDocument document = new XmlDocument();
			document.Load(repository);
			foreach (XmlElement instance in document.DocumentElement.GetElementsByTagName(query.ClassName))
				instances.Add(new ManagementObject(instance));
			return instances;
		}
	}

	public class ManagementObject
	{
		private XmlElement instance;

		public ManagementObject(XmlElement instance)
		{
			this.instance = instance;
		}

		/// <summary>
		/// A property's value, or null where the instance has none.
		/// </summary>
		public object this[string propertyName]
		{
			get { return instance.HasAttribute(propertyName) ? instance.GetAttribute(propertyName) : null; }
		}
	}
}
