/*
 * Stores a derived class's public instance properties in one section of an ini file, using
 * reflection. Save and Load each call a Before hook and then walk every public instance property.
 * Each property is handled by its type name: strings as they are, the six small integer types
 * through a long, and booleans and enums through their text. Properties of any other type are
 * skipped. The After hook runs in a finally block, so it runs even when a property read or write
 * throws. The section name is fixed at construction.
 */
using System;
using System.Reflection;
using System.Windows.Forms;


namespace LORVITRA.IO
{
	/// <summary>
	/// Saves and loads values to/from a ini file
	/// </summary>
	public abstract class Settings
	{
		private string _SectionName = "";

		/// <summary>
		/// Initializes a new instance of the Settings class
		/// </summary>
		/// <param name="sectionName">The name of the section to use in the ini file</param>
		public Settings(string sectionName)
		{
			Initialize(sectionName);
		}

		/// <summary>
		/// Initializes a new instance of the Settings class
		/// </summary>
		public Settings()
		{
			// With no explicit name, the section is named after the runtime type's full name, so
			// each derived class gets its own section.
			Initialize(GetType().FullName);
		}

		private void Initialize(string sectionName)
		{
			// Null and empty names are both rejected with ArgumentNullException.
			if (sectionName == null || sectionName == String.Empty)
				throw new ArgumentNullException("sectionName", "The sectionName parameter cannot be null or empty");

			_SectionName = sectionName;
		}

		private MemberInfo[] GetMembers()
		{
			// A null filter returns every public instance property, inherited ones included. Each
			// property of a handled type needs a public getter, and Load also needs a public
			// setter.
			return GetType().FindMembers(
				MemberTypes.Property,
				BindingFlags.Instance | BindingFlags.Public,
				null,
				null);
		}

		/// <summary>
		/// Called before settings are loaded
		/// </summary>
		protected virtual void BeforeLoad()
		{
		}

		/// <summary>
		/// Called after settings have been loaded
		/// </summary>
		protected virtual void AfterLoad()
		{
		}

		/// <summary>
		/// Called before settings are saved
		/// </summary>
		protected virtual void BeforeSave()
		{
		}

		/// <summary>
		/// Called after settings have been saved
		/// </summary>
		protected virtual void AfterSave()
		{
		}

		/// <summary>
		/// Saves the settings to the underlying file
		/// </summary>
		public void Save()
		{
			BeforeSave();

			try
			{
				IniFile ini = new IniFile();
				MemberInfo[] members = GetMembers();

				foreach (MemberInfo member in members)
				{
					// The switch compares the property type's full name as a string, so any type
					// not listed, such as a nullable int, falls through to the default case.
					switch (GetType().GetProperty(member.Name).PropertyType.FullName)
					{
						case "System.String":
						{
							string value = (string) GetType().InvokeMember(member.Name, BindingFlags.GetProperty | BindingFlags.Instance | BindingFlags.Public, null, this, null);
							ini.WriteString(_SectionName, member.Name, value);
							break;
						}

						case "System.Int16":
						case "System.Int32":
						case "System.Byte":
						case "System.UInt16":
						case "System.UInt32":
						case "System.SByte":
						{
							// Every listed integer type fits in a long, so a Byte holding 200 is
							// written as the text "200".
							long value = Convert.ToInt64(GetType().InvokeMember(member.Name, BindingFlags.GetProperty | BindingFlags.Instance | BindingFlags.Public, null, this, null));
							ini.WriteString(_SectionName, member.Name, value.ToString());
							break;
						}

						case "System.Boolean":
						{
							string value = GetType().InvokeMember(member.Name, BindingFlags.GetProperty | BindingFlags.Instance | BindingFlags.Public, null, this, null).ToString();
							ini.WriteString(_SectionName, member.Name, value);
							break;
						}

						default:
						{
							if (GetType().GetProperty(member.Name).PropertyType.IsEnum)
							{
								string value = GetType().InvokeMember(member.Name, BindingFlags.GetProperty | BindingFlags.Instance | BindingFlags.Public, null, this, null).ToString();
								ini.WriteString(_SectionName, member.Name, value);
							}

							break;
						}
					}
				}
			}
			finally
			{
				// AfterSave still runs when a property throws part way through the loop.
				AfterSave();
			}
		}

		/// <summary>
		/// Loads the settings from the underlying file
		/// </summary>
		public void Load()
		{
			BeforeLoad();

			try
			{
				IniFile ini = new IniFile();
				MemberInfo[] members = GetMembers();

				foreach (MemberInfo member in members)
				{
					switch (GetType().GetProperty(member.Name).PropertyType.FullName)
					{
						case "System.String":
						{
							string value = (string) GetType().InvokeMember(member.Name, BindingFlags.GetProperty | BindingFlags.Instance | BindingFlags.Public, null, this, null);
							// The current value is passed as the default, so a missing key leaves
							// the property unchanged.
							value = ini.ReadString(_SectionName, member.Name, value);

							GetType().InvokeMember(member.Name, BindingFlags.SetProperty | BindingFlags.Instance | BindingFlags.Public, null, this, new object[] { value });

							break;
						}

						case "System.Int16":
						case "System.Int32":
						case "System.Byte":
						case "System.UInt16":
						case "System.UInt32":
						case "System.SByte":
						{
							long value = Convert.ToInt64(GetType().InvokeMember(member.Name, BindingFlags.GetProperty | BindingFlags.Instance | BindingFlags.Public, null, this, null));
							// long.Parse throws FormatException on non-numeric text. ChangeType
							// throws OverflowException when the stored number does not fit the
							// property type, for example 300 for a Byte property.
							value = long.Parse(ini.ReadString(_SectionName, member.Name, value.ToString()));
							object newValue = Convert.ChangeType(value, GetType().GetProperty(member.Name).PropertyType);

							GetType().InvokeMember(member.Name, BindingFlags.SetProperty | BindingFlags.Instance | BindingFlags.Public, null, this, new object[] { newValue });

							break;
						}

						case "System.Boolean":
						{
							string value = GetType().InvokeMember(member.Name, BindingFlags.GetProperty | BindingFlags.Instance | BindingFlags.Public, null, this, null).ToString();
							value = ini.ReadString(_SectionName, member.Name, value);
							// The text is compared to "True" without regard to case, so any other
							// text, such as "yes" or "1", becomes false.
							bool newValue = (value.ToUpper() == Boolean.TrueString.ToUpper());

							GetType().InvokeMember(member.Name, BindingFlags.SetProperty | BindingFlags.Instance | BindingFlags.Public, null, this, new object[] { newValue });

							break;
						}

						default:
						{
							if (GetType().GetProperty(member.Name).PropertyType.IsEnum)
							{
								string value = GetType().InvokeMember(member.Name, BindingFlags.GetProperty | BindingFlags.Instance | BindingFlags.Public, null, this, null).ToString();
								value = ini.ReadString(_SectionName, member.Name, value);

								// The third argument makes the name match case-insensitive. A name
								// that is not in the enum throws ArgumentException.
								object newValue = Enum.Parse(GetType().GetProperty(member.Name).PropertyType, value, true);
								GetType().InvokeMember(member.Name, BindingFlags.SetProperty | BindingFlags.Instance | BindingFlags.Public, null, this, new object[] { newValue });
							}

							break;
						}
					}
				}
			}
			finally
			{
				// AfterLoad runs even after a partial load, so an override may see only some
				// properties updated.
				AfterLoad();
			}
		}
	}
}
