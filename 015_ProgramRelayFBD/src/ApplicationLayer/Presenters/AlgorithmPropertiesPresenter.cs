/*
 * Edit model for an algorithm's name, group, number and three-part version. The constructor loads
 * the current values from the generate service and registers a validator for each property. The
 * setters validate each value and raise change notification. OnOk joins the version parts and
 * hands every field to the change service.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.Presenters
{
    public sealed class AlgorithmPropertiesPresenter : MVP.BaseViewModelWithValidation
    {
        private readonly ChangeAlgorithmPropertiesService _changeAlgorithmPropertiesService;
        private string _name;
        private string _group;
        private string _number;
        private string _majorVersion;
        private string _minorVersion;
        private string _buildVersion;
        public bool IsVisiblePropertyName { get; set; }

        public string BuildVersion
        {
            get => _buildVersion;
            set
            {
                // Null is rejected before validation. A non-null value goes to Validate under this
                // property's name, the key the constructor registers ValidateVersion under, and is
                // then stored and announced. The other version, group and number setters follow
                // the same steps.
                if (value is null)
                {
                    throw new ArgumentNullException(nameof(value));
                }

                Validate(value, nameof(BuildVersion));
                _buildVersion = value;
                OnPropertyChanged();
            }
        }

        public string MinorVersion
        {
            get => _minorVersion;
            set
            {
                if (value is null)
                {
                    throw new ArgumentNullException(nameof(value));
                }

                Validate(value, nameof(MinorVersion));
                _minorVersion = value;
                OnPropertyChanged();
            }
        }

        public string MajorVersion
        {
            get => _majorVersion;
            set
            {
                if (value is null)
                {
                    throw new ArgumentNullException(nameof(value));
                }

                Validate(value, nameof(MajorVersion));
                _majorVersion = value;
                OnPropertyChanged();
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                // Unlike the other setters, Name has no null guard and goes straight to Validate.
                Validate(value, nameof(Name));
                _name = value;
                OnPropertyChanged();
            }
        }

        public string Number
        {
            get => _number;
            set
            {
                if (value is null)
                {
                    throw new ArgumentNullException(nameof(value));
                }

                Validate(value, nameof(Number));
                _number = value;
                OnPropertyChanged();
            }
        }

        public string Group
        {
            get => _group;
            set
            {
                if (value is null)
                {
                    throw new ArgumentNullException(nameof(value));
                }

                Validate(value, nameof(Group));
                _group = value;
                OnPropertyChanged();
            }
        }

        public AlgorithmPropertiesPresenter
        (
            ChangeAlgorithmPropertiesService changeAlgorithmPropertiesService,
            GenerateAlgorithmPropertiesViewModelService generateAlgorithmPropertiesViewModelService,
            bool isDeviceContainersVer2
        )
        {
            _changeAlgorithmPropertiesService = changeAlgorithmPropertiesService;

            var source = generateAlgorithmPropertiesViewModelService.Generate();
            _name = source.Name;
            _group = source.Group;
            _number = source.Number;

            // A missing version gives one empty part, and any part that does not parse as an
            // unsigned integer becomes "0". So "2.5" gives 2, 5, 0 and "x.3.1" gives 0, 3, 1.
            // "007.1.2" gives 7, 1, 2, because parsing drops leading zeros.
            var versions = source.Version?.Split('.') ?? new[] { string.Empty };
            _majorVersion = uint.TryParse(versions.ElementAtOrDefault(0), out var major) ? major.ToString() : "0";
            _minorVersion = uint.TryParse(versions.ElementAtOrDefault(1), out var minor) ? minor.ToString() : "0";
            _buildVersion = uint.TryParse(versions.ElementAtOrDefault(2), out var build) ? build.ToString() : "0";

            IsVisiblePropertyName = isDeviceContainersVer2;

            // Group and Number share one rule, and the three version parts share another.
            AddValidator(nameof(Name), ValidateName);
            AddValidator(nameof(Group), ValidateGroupAndNumber);
            AddValidator(nameof(Number), ValidateGroupAndNumber);

            AddValidator(nameof(MajorVersion), ValidateVersion);
            AddValidator(nameof(MinorVersion), ValidateVersion);
            AddValidator(nameof(BuildVersion), ValidateVersion);
        }

        private static ValidationResult ValidateVersion(object o)
        {
            var value = o.ToString();
            // Accepts 0 to 99 written without a leading zero: "0", "7" and "42" pass, while "05",
            // "100", "" and "-1" fail.
            if (!Regex.IsMatch(value, @"^[1-9]{0,1}[0-9]{1}$") || !Regex.IsMatch(value, @"[^\s]"))
            {
                return new ValidationResult(false,
                    Resources.HasWrittenWrongValue + " " + Environment.NewLine +
                    Resources.HasWrittenWrongVersionValue);
            }

            return ValidationResult.Success;
        }

        private static ValidationResult ValidateName(object o)
        {
            // Up to 32 characters pass; 33 or more fail.
            if (o.ToString().Length > 32)
            {
                return new ValidationResult(false, Resources.TextContainsMore32Symbols);
            }
            return ValidationResult.Success;
        }

        private static ValidationResult ValidateGroupAndNumber(object o)
        {
            var value = o.ToString();
            // Length is checked first, so a nine-character non-ASCII value gets the length
            // message, not the ASCII one.
            if (value.Length > 8)
            {
                return new ValidationResult(false, Resources.TextContainsMore8Symbols);
            }

            // With an exception fallback, any character outside US-ASCII throws instead of
            // becoming a replacement. For example, "AB-12" passes and "Ä1" fails.
            var encoding = Encoding.GetEncoding("us-ascii",
                new EncoderExceptionFallback(),
                new DecoderExceptionFallback());
            try
            {
                encoding.GetBytes(value);
            }
            catch (EncoderFallbackException)
            {
                return new ValidationResult(false,
                    Resources.HasWrittenWrongValue + " " + Environment.NewLine + Resources.AsciiValidSymbols);
            }

            return ValidationResult.Success;
        }

        internal void OnOk()
        {
            // For example, parts "1", "2" and "0" give "1.2.0". The stored fields are sent as they
            // are, without running the validators again.
            var newVersion = _majorVersion + "." + _minorVersion + "." + _buildVersion;
            _changeAlgorithmPropertiesService.Change(_name, _group, _number, newVersion);
        }
    }
}
