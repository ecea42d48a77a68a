/*
 * Holds a GroupType and a name, and Name reads back as an empty string when no name was set.
 */
using System;

namespace EcoManageLibs.Backend
{
	public class NameAndType
	{
		private string name;

		public NameAndType (GroupType type, string name)
		{
			Type = type;
			this.name = name;
		}

		public GroupType Type { get;set; }

		public string Name {
			get { return name == null ? "" : name; }
			set { name = value; }
		}
	}
}
