/*
 * Keeps the serial-number settings of its owner, which may be a License: prefix, seed range and
 * step, algorithm, character set and flag names, plus the serial number and external flag that
 * only ReadXml fills. Every setter first calls CheckSetProperty, then raises Changed with the
 * property's name only when the value differs. ReadXml starts from Reset and assigns fields
 * directly, so loading raises no events, and it returns false when Min is negative or Max exceeds
 * MaximumPossibleSeed.
 */
using System;
using System.Xml;

namespace ZaltaVex.Licensing.v5
{
	[global::System.Serializable()]
	sealed class SerialNumberInfo : IReadOnlyNotifier
	{
		public const int MaximumPossibleSeed = 0xFFFFFF;
		/// <summary>
		/// Its 32 characters are uppercase letters and digits with no repeats, which satisfies the
		/// rules the CharacterSet setter enforces.
		/// </summary>
		public const string DefaultCharacterSet = "U9VWT2FG3Q7RS0AC1DEYMNX6P8HJ4KL5";

		bool _isReadOnly;
		ChangedEventHandler _changed;

		object _owner; 
		/// <summary>
		/// Non-null only when the owner is a License; CheckSetProperty then defers to that
		/// license's read-only check instead of _isReadOnly.
		/// </summary>
		License _license;

		string _prefix;

		string _serialNumber;
		bool _serialExternal;

		internal int _seed;
		int _minSeed;
		int _maxSeed;
		int _step;
		SerialAlgorithm _algorithm;
		string _characterSet;
		
		StringCollection _flagNames;

		public SerialNumberInfo(object owner)
		{ 
			_maxSeed = MaximumPossibleSeed;
			_step = 1;
			_algorithm = SerialAlgorithm.SHA256;
			_flagNames = new StringCollection();
			_owner = owner; 
			_license = owner as License;
			// Edits to FlagNames surface as this object's "FlagNames" change; ReadXml adds through
			// AddWithoutEvents so loading raises nothing.
			_flagNames.Changed += delegate { SetChanged("FlagNames"); };
		}

		event ChangedEventHandler IReadOnlyNotifier.Changed
		{
			add
			{ 
				lock (this)
					_changed += value;
			}
			remove
			{ 
				lock (this)
					_changed -= value;
			}
		}

		void SetChanged(string propertyName)
		{ 
			if (_changed != null) 
			{
				ChangedEventArgs ea = new ChangedEventArgs(propertyName, this);
				_changed(this, ea); 
			}
		}
		void SetChanged(ChangedEventArgs e)
		{ 
			if (_changed != null) 
				_changed(this, e); 
		}

		public object Owner
		{ 
			get { return _owner; }
		}
		public License OwnerLicense
		{ 
			get { return _license; }
		}

		public string Prefix
		{
			get { return _prefix; }
			set 
			{
				CheckSetProperty();
				if (_prefix != value)
				{
					_prefix = value;
					SetChanged("Prefix");
				}
			}
		}
		public string SerialNumber
		{ 
			get { return _serialNumber; }
		}
		public bool IsSerialExternal
		{
		    get { return _serialExternal; }
		}
		public int Seed
		{ 
			get { return _seed; }
		}
		public int MinSeed
		{
			get { return _minSeed; }
			set 
			{
				CheckSetProperty();
				if (_minSeed != value)
				{ 
					_minSeed = value;
					SetChanged("MinimumSeed");
				}
			}
		}
		public int MaxSeed
		{
			get { return _maxSeed; }
			set 
			{
				CheckSetProperty();
				ArgumentChecks.CheckRange(value, MaximumPossibleSeed, "MaximumSeed");
				if (_maxSeed != value)
				{ 
					_maxSeed = value;
					SetChanged("MaximumSeed");
				}
			}
		}
		public int Step
		{
			get { return _step; }
			set 
			{
				CheckSetProperty();
				if (_step != value)
				{ 
					_step = value;
					SetChanged("SeedStep");
				}
			}
		}
		public SerialAlgorithm Algorithm
		{ 
			get
			{
				// Default reads back as SHA256, so callers never see Default even though ReadXml
				// stores it when the Algorithm attribute is absent.
				if (_algorithm == SerialAlgorithm.Default)
					return SerialAlgorithm.SHA256;
				return _algorithm;
			}
			set
			{
				CheckSetProperty();
				if (_algorithm != value)
				{
					_algorithm = value;
					SetChanged("Algorithm");
				}
			}
		}
		public string CharacterSet
		{
			get
			{ 
				if (_characterSet != null)
					return _characterSet;
				return "";
			}
			set
			{ 
				CheckSetProperty();
				// Empty and null both mean no custom set, and the getter then returns an empty
				// string; an unchanged value skips validation and raises no event.
				if (value != null && value.Length == 0)
					value = null;
				if (_characterSet != value)
				{
					if (value == "")
						value = null;
					// Each character must be a digit or an uppercase letter and appear only once:
					// "AB12" passes, while "ab12" fails on the lowercase, "AAB" on the repeat and
					// "A-B" on the hyphen, each with a LicenseException.
					if (value != null)
					{
						for (int i = 0; i < value.Length; i++)
						{
							char c = value[i];
							if (char.IsDigit(c) == false && char.IsLetter(c) == false)
								throw new LicenseException(LocalizedMessages.SerialCharsetUnacceptable);
							if (char.IsLetter(c) && char.IsUpper(c) == false)
								throw new LicenseException(LocalizedMessages.SerialCharsetUnacceptable);
							for (int j = 0; j < value.Length; j++)
							{
								if (j != i && value[j] == c)
									throw new LicenseException(LocalizedMessages.SerialCharsetUnacceptable);
							}
						}
					}
					_characterSet = value;
					SetChanged("CharacterSet");
				}
			}
		}

		public StringCollection FlagNames
		{
			get { return _flagNames; }
		}

		void IReadOnlyNotifier.SetChangeTrackingComplete()
		{
			_isReadOnly = true;
		}

		void CheckSetProperty()
		{
			if (_license != null)
				_license.AssertNotReadOnly();
			else if (_isReadOnly == true)
				throw new LicenseException(LocalizedMessages.SerialConfigPropertyError);
		}
		internal bool ReadXml(XmlReader reader)
		{
			Reset();
			_serialNumber = reader.GetAttribute("Value");
			_serialExternal = reader.GetAttribute("External") == "True";
			_prefix = reader.GetAttribute("Prefix");
			_characterSet = reader.GetAttribute("CharacterSet");
			// Flags are read as Flag0, Flag1 and so on up to Flag7, stopping at the first missing
			// one: with Flag0, Flag1 and Flag3 present, only two names load.
			for (int counter = 0; counter < 8; counter++)
			{ 
				string s = reader.GetAttribute("Flag" + counter.ToString());
				if (s == null)
					break;
				_flagNames.AddWithoutEvents(s);
			}
			string ss = reader.GetAttribute("Step");
			if (ss != null)
				_step = HostDetector.ParseInt(ss);
			ss = reader.GetAttribute("Min");
			if (ss != null)
				_minSeed = HostDetector.ParseInt(ss);
			// An invalid range returns false at once, leaving the fields read so far in place and
			// the reader not advanced.
			if (_minSeed < 0)
				return false;
			ss = reader.GetAttribute("Max");
			if (ss != null)
				_maxSeed = HostDetector.ParseInt(ss);
			if (_maxSeed > MaximumPossibleSeed)
				return false;
			ss = reader.GetAttribute("Algorithm");
			if (ss != null)
				_algorithm = (SerialAlgorithm) HostDetector.ParseInt(ss);
			else
				_algorithm = SerialAlgorithm.Default;
			reader.Skip();
			return true;
		}
		/// <summary>
		/// Throws through CheckSetProperty when read-only; leaves the character set, algorithm,
		/// external flag and seed as they were.
		/// </summary>
		internal void Reset()
		{
			CheckSetProperty();
			_serialNumber = null;
			_prefix = null;
			_flagNames.Clear();
			_step = 1;
			_minSeed = 0;
			_maxSeed = MaximumPossibleSeed;
		}
	}
}
