/*
 * Attribute that tags a member with a parameter tag name and a version number; the name is fixed
 * by the constructor and read through the virtual Name, while version starts at 1.0 and remains a
 * writable public field.
 */
using System;

namespace Taldarix.Common
{
	/// <summary>
	/// This class defines a Parameter attribute that is used to mark a method as a parameter tag handling method.
	/// </summary>
	/// <remarks>Used by BaseMethod tag parsing code to look for marked parameter tag handling methods.</remarks>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
	public class ParameterAttribute : Attribute
	{
		private string name;
		public double version; // default version 1
		public ParameterAttribute(string name)
		{
			this.name = name;
			this.version = 1.0;
		}

		//Returns the name of the tag 
		public virtual string Name
		{
			get
			{
				return name;
			}
		}

	}
}
