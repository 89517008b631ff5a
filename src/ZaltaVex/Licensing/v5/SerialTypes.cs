using System;
using ZaltaVex.Licensing.Core;

namespace ZaltaVex.Licensing.v5
{
	/// <summary>
	/// The hash a serial number is made with; Default stands for SHA256.
	/// </summary>
	enum SerialAlgorithm
	{
		Default = 0,
		SHA256 = 1
	}

	/// <summary>
	/// Names the property that changed, and the object it changed on.
	/// </summary>
	class ChangedEventArgs : EventArgs
	{
		internal readonly string PropertyNameValue;
		internal readonly object SourceValue;

		public ChangedEventArgs(string propertyName, object source)
		{
			PropertyNameValue = propertyName;
			SourceValue = source;
		}

		public string PropertyName
		{
			get { return PropertyNameValue; }
		}

		public object Source
		{
			get { return SourceValue; }
		}
	}

	delegate void ChangedEventHandler(object sender, ChangedEventArgs e);

	/// <summary>
	/// Settings that report their changes until change tracking is complete, and then refuse
	/// changes.
	/// </summary>
	interface IReadOnlyNotifier
	{
		event ChangedEventHandler Changed;

		void SetChangeTrackingComplete();
	}

	/// <summary>
	/// Messages looked up by their names in the localized resources.
	/// </summary>
	static class LocalizedMessages
	{
		public static string SerialCharsetUnacceptable
		{
			get { return Localization.Localize("SerialCharsetUnacceptable"); }
		}

		public static string SerialConfigPropertyError
		{
			get { return Localization.Localize("SerialConfigPropertyError"); }
		}
	}
}
