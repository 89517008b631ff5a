/*
 * Checks Localization lookups. A key is looked up in the resources of the calling assembly and
 * formatted with the arguments, and in objects and controls each text beginning with # is replaced
 * by the localized text of the rest. A second test registers a compiled assembly, so that its
 * resources answer a key the calling assembly lacks.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using Microsoft.CSharp;
using Xunit;
using ZaltaVex.Licensing.Core;

namespace Security.Tests
{
	// The texts come from Security.Tests.resx, which the build embeds as
	// Security.Tests.Security.Tests.resources: named after the calling assembly, so the stack search
	// finds it.
	[Collection("WinForms")]
	public class LocalizationTests
	{
		/// <summary>
		/// Caption is a field and is still localized. Note's key has no text so it stays as it is,
		/// Plain has no # and is left alone, and Child is visited only when localizing recursively.
		/// </summary>
		public class Request
		{
			public string Caption = "#Title";
			public string Note { get; set; } = "#Missing";
			public string Plain { get; set; } = "Title";
			// An indexer is not a localizable string: it has nothing to read without an index.
			public string this[int index] { get { return Plain; } set { } }
			public Request Child;
		}

		[Fact]
		public void LookupFindsTheCallersStringsAndLocalizesKeysOfObjectsAndControls()
		{
			Assert.Equal("Hello, Ada", Localization.Localize("Greeting", "Ada"));
			// Text that is not a key is used as the format string itself.
			Assert.Equal("3 left", Localization.Localize("{0} left", 3));

			Request request = new Request { Child = new Request() };
			Localization.LocalizeObject(request, false);
			Assert.Equal(new[] { "Licence request", "#Missing", "Title", "#Title" }, new[] { request.Caption, request.Note, request.Plain, request.Child.Caption });
			Localization.LocalizeObject(request, true);
			Assert.Equal("Licence request", request.Child.Caption);

			using (Form form = new Form { Text = "#Title" })
			{
				Label label = new Label { Text = "#Greeting" };
				form.Controls.Add(label);
				Localization.LocalizeControl(form, true, "Bob");
				Assert.Equal("Licence request", form.Text);
				Assert.Equal("Hello, Bob", label.Text);
			}
		}

		[Fact]
		public void RegisteredAssemblySuppliesStringsFromOffTheStack()
		{
			string dir = Path.Combine(Path.GetTempPath(), "localization-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			string resources = Path.Combine(dir, "Plugin.Texts.resources");
			// The resources file's name becomes the embedded resource name,
			// Plugin.Texts.resources. That name matches the Plugin assembly name plus the Texts
			// base given to RegisterAssembly.
			using (ResourceWriter writer = new ResourceWriter(resources))
				writer.AddResource("Farewell", "Goodbye, {0}");
			CompilerParameters parameters = new CompilerParameters { OutputAssembly = Path.Combine(dir, "Plugin.dll") };
			parameters.EmbeddedResources.Add(resources);
			CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, "class Plugin {}");
			Assembly plugin = Assembly.LoadFrom(results.PathToAssembly);

			// Before registration the key comes back unchanged. The base Other finds no resources
			// and is refused; Texts is accepted and then answers the key.
			Assert.Equal("Farewell", Localization.Localize("Farewell", "Bob"));
			Assert.False(Localization.Instance.RegisterAssembly(plugin, "Other"));
			Assert.True(Localization.Instance.RegisterAssembly(plugin, "Texts"));
			Assert.Equal("Goodbye, Bob", Localization.Localize("Farewell", "Bob"));
		}
	}
}
