namespace SdkDemo08.Properties
{
	[global::System.Runtime.CompilerServices.CompilerGenerated]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
	internal class Resources
	{
		private static global::System.Resources.ResourceManager resourceMan;

		private static global::System.Globalization.CultureInfo resourceCulture;

		[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					global::System.Resources.ResourceManager resourceManager = (resourceMan = new global::System.Resources.ResourceManager("SdkDemo08.Properties.Resources", typeof(Resources).Assembly));
				}
				return resourceMan;
			}
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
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

		internal static global::System.Drawing.Bitmap HZSetup1
		{
			get
			{
				object @object = ResourceManager.GetObject("HZSetup1", resourceCulture);
				return (global::System.Drawing.Bitmap)@object;
			}
		}

		internal static global::System.Drawing.Bitmap KSIKSIUpdata
		{
			get
			{
				object @object = ResourceManager.GetObject("KSIKSIUpdata", resourceCulture);
				return (global::System.Drawing.Bitmap)@object;
			}
		}

		internal static byte[] QHYUSBT35App_V220216_1156_
		{
			get
			{
				object @object = ResourceManager.GetObject("QHYUSBT35App_V220216_1156_", resourceCulture);
				return (byte[])@object;
			}
		}

		internal static byte[] QHYUSBT35App_V220222_1833_
		{
			get
			{
				object @object = ResourceManager.GetObject("QHYUSBT35App_V220222_1833_", resourceCulture);
				return (byte[])@object;
			}
		}

		internal static byte[] QHYUSBT35App_V220301_1357_
		{
			get
			{
				object @object = ResourceManager.GetObject("QHYUSBT35App_V220301_1357_", resourceCulture);
				return (byte[])@object;
			}
		}

		internal static byte[] QHYUSBT35App_V220303_1008_
		{
			get
			{
				object @object = ResourceManager.GetObject("QHYUSBT35App_V220303_1008_", resourceCulture);
				return (byte[])@object;
			}
		}

		internal static byte[] QHYUSBT35App_V220406_1258_
		{
			get
			{
				object @object = ResourceManager.GetObject("QHYUSBT35App_V220406_1258_", resourceCulture);
				return (byte[])@object;
			}
		}

		internal static byte[] QHYUSBT35App_V220607_2006_
		{
			get
			{
				object @object = ResourceManager.GetObject("QHYUSBT35App_V220607_2006_", resourceCulture);
				return (byte[])@object;
			}
		}

		internal static byte[] QHYUSBT35App_V220817_1722_
		{
			get
			{
				object @object = ResourceManager.GetObject("QHYUSBT35App_V220817_1722_", resourceCulture);
				return (byte[])@object;
			}
		}

		internal static byte[] QHYUSBT35Factory_V200420_1803_
		{
			get
			{
				object @object = ResourceManager.GetObject("QHYUSBT35Factory_V200420_1803_", resourceCulture);
				return (byte[])@object;
			}
		}

		internal static byte[] QHYUSBT35Factory_V201112_1318_
		{
			get
			{
				object @object = ResourceManager.GetObject("QHYUSBT35Factory_V201112_1318_", resourceCulture);
				return (byte[])@object;
			}
		}

		internal static byte[] QHYUSBT35Factory_V210609_1513_
		{
			get
			{
				object @object = ResourceManager.GetObject("QHYUSBT35Factory_V210609_1513_", resourceCulture);
				return (byte[])@object;
			}
		}

		internal static byte[] QHYUSBT35Factory_V210715_1332_
		{
			get
			{
				object @object = ResourceManager.GetObject("QHYUSBT35Factory_V210715_1332_", resourceCulture);
				return (byte[])@object;
			}
		}

		internal static byte[] QHYUSBT35Factory_V210717_1528_
		{
			get
			{
				object @object = ResourceManager.GetObject("QHYUSBT35Factory_V210717_1528_", resourceCulture);
				return (byte[])@object;
			}
		}

		internal static byte[] QHYUSBT35Factory_V210720_1124_
		{
			get
			{
				object @object = ResourceManager.GetObject("QHYUSBT35Factory_V210720_1124_", resourceCulture);
				return (byte[])@object;
			}
		}

		internal static byte[] QHYUSBT35Factory_V211210_1202_
		{
			get
			{
				object @object = ResourceManager.GetObject("QHYUSBT35Factory_V211210_1202_", resourceCulture);
				return (byte[])@object;
			}
		}

		internal static byte[] QHYUSBT35Factory_V211210_1336_
		{
			get
			{
				object @object = ResourceManager.GetObject("QHYUSBT35Factory_V211210_1336_", resourceCulture);
				return (byte[])@object;
			}
		}

		internal static byte[] QHYUSBT35Factory_V211227_1108_
		{
			get
			{
				object @object = ResourceManager.GetObject("QHYUSBT35Factory_V211227_1108_", resourceCulture);
				return (byte[])@object;
			}
		}

		internal static byte[] QHYUSBT35Factory_V220112_1623_
		{
			get
			{
				object @object = ResourceManager.GetObject("QHYUSBT35Factory_V220112_1623_", resourceCulture);
				return (byte[])@object;
			}
		}

		internal static byte[] QHYUSBT35Factory_V220223_1847_
		{
			get
			{
				object @object = ResourceManager.GetObject("QHYUSBT35Factory_V220223_1847_", resourceCulture);
				return (byte[])@object;
			}
		}

		internal static byte[] m1mini
		{
			get
			{
				object @object = ResourceManager.GetObject("m1mini", resourceCulture);
				return (byte[])@object;
			}
		}

		internal static byte[] downloadmonitor
		{
			get
			{
				object @object = ResourceManager.GetObject("downloadmonitor", resourceCulture);
				return (byte[])@object;
			}
		}

		internal static byte[] norretia
		{
			get
			{
				object @object = ResourceManager.GetObject("norretia", resourceCulture);
				return (byte[])@object;
			}
		}

		internal static System.Drawing.Icon NORRETIA_LOGO
		{
			get
			{
				object @object = ResourceManager.GetObject("NORRETIA_LOGO", resourceCulture);
				return (global::System.Drawing.Icon)@object;
			}
		}

		internal Resources()
		{
		}
	}
}
