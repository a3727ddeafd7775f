namespace LicenseUtility.Properties
{
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	internal class Resources
	{
		private static global::System.Resources.ResourceManager resourceMan;

		private static global::System.Globalization.CultureInfo resourceCulture;

		internal Resources()
		{
		}

		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					resourceMan = new global::System.Resources.ResourceManager("LicenseUtility.Properties.Resources", typeof(Resources).Assembly);
				}
				return resourceMan;
			}
		}

		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Globalization.CultureInfo Culture
		{
			get
			{
				return resourceCulture;
			}
			set
			{
				resourceCulture = value;
			}
		}

		internal static global::System.Drawing.Bitmap realvista_general_mailbox_32
		{
			get
			{
				return (global::System.Drawing.Bitmap)ResourceManager.GetObject("realvista_general_mailbox_32", resourceCulture);
			}
		}

		internal static global::System.Drawing.Bitmap realvista_general_world_upload_32
		{
			get
			{
				return (global::System.Drawing.Bitmap)ResourceManager.GetObject("realvista_general_world_upload_32", resourceCulture);
			}
		}

		internal static global::System.Drawing.Bitmap realvista_security_exclude_32
		{
			get
			{
				return (global::System.Drawing.Bitmap)ResourceManager.GetObject("realvista_security_exclude_32", resourceCulture);
			}
		}
	}
}
