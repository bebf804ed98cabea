// Stand-in for the OPS Obfuscator attributes (OPS.Obfuscator.Attribute): markers with no effect here.
using System;

namespace OPS.Obfuscator.Attribute
{
	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class NotObfuscatedCauseAttribute : System.Attribute
	{
		public NotObfuscatedCauseAttribute(string cause) { }
	}

	[AttributeUsage(AttributeTargets.All)]
	public class NotObfuscatedAttribute : System.Attribute { }
}
