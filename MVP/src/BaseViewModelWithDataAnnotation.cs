using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using ComponentModelValidationResult = System.ComponentModel.DataAnnotations.ValidationResult;

namespace MVP
{
    /// <summary>
    /// View model whose properties are checked by the validation attributes that they carry.
    /// </summary>
    public abstract class BaseViewModelWithDataAnnotation : BaseViewModelWithValidation
    {
        private readonly IServiceProvider _serviceProvider;

        /// <summary>
        /// The service provider is handed to the validation attributes; it may be null.
        /// </summary>
        protected BaseViewModelWithDataAnnotation(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        /// <summary>
        /// Checks the value against the validation attributes of the property, and then against
        /// the validators registered for it.
        /// </summary>
        protected override bool Validate(object value, string propertyName)
        {
            var context = new ValidationContext(this, _serviceProvider, null) { MemberName = propertyName };
            var results = new List<ComponentModelValidationResult>();
            if (!Validator.TryValidateProperty(value, context, results))
            {
                SetError(propertyName, results.First().ErrorMessage);
                return false;
            }

            return base.Validate(value, propertyName);
        }
    }
}
