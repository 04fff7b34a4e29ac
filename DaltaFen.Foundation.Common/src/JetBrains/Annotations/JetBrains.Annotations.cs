/*
 * Declares marker attributes in the JetBrains.Annotations namespace that code-analysis tools read
 * from metadata. They carry at most a few values and contain no logic of their own.
 */
using System;

namespace JetBrains.Annotations
{
    /// <summary>
    /// Indicates whether the marked element should be localized.
    /// </summary>
    [AttributeUsage(
       AttributeTargets.All,
       AllowMultiple = false,
       Inherited = true)]
    sealed public class LocalizationRequiredAttribute : Attribute
    {
        /// <summary>
        /// Default annotation refers to <c>required=true</c>
        /// </summary>
        public LocalizationRequiredAttribute() : this(true) 
		{
        }

        /// <param name="required"><c>false</c> means that the member should **not** be localized</param>
        public LocalizationRequiredAttribute(bool required) 
		{
            // The setter is private, so the value is fixed once the attribute is constructed.
            this.Required = required;
        }

        /// <summary>
        /// Gets whether localization is required
        /// </summary>
        [UsedImplicitly]
        public bool Required
		{
            get;
			private set;
        }

        public override bool Equals(object obj) 
		{
            var attribute = obj as LocalizationRequiredAttribute;
            // Two instances are equal when they hold the same Required value; a null or an object
            // of another type gives false.
            return attribute != null && attribute.Required == Required;
        }

        public override int GetHashCode()
        {
            // Hashing is left to the base Attribute implementation.
            return base.GetHashCode();
        }
    }

    /// <summary>
    /// This annotation marks the method which represents the custom string formatting.
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Method | AttributeTargets.Constructor,
        AllowMultiple = false,
        Inherited = true)]
    sealed public class StringFormatMethodAttribute : Attribute
    {
        public StringFormatMethodAttribute(string formatParameterName)
        {
            // Stores the name of the parameter that carries the format string; the setter is
            // private.
            this.FormatParameterName = formatParameterName;
        }

        /// <summary>
        /// Gets the name of format parameter
        /// </summary>
        [UsedImplicitly]
        public string FormatParameterName
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Allowed on parameters only and carries no data; its presence is the whole mark.
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Parameter,
        AllowMultiple = false,
        Inherited = true)]
    sealed public class InvokerParameterNameAttribute : Attribute
    {
    }

    /// <summary>
    /// Applies to classes and may be repeated. It is itself marked
    /// BaseTypeRequired(typeof(Attribute)), which names Attribute as the base type required of the
    /// classes it marks.
    /// </summary>
    [AttributeUsage(
       AttributeTargets.Class,
       AllowMultiple = true,
       Inherited = true)]
    [BaseTypeRequired(typeof (Attribute))]
    public sealed class BaseTypeRequiredAttribute : Attribute
    {
        public BaseTypeRequiredAttribute(Type baseType)
        {
            // Wraps the single base type in a one-element array.
            BaseTypes = new[] {baseType};
        }

        public Type[] BaseTypes
        {
            get;
            private set;
        }
    }

    [MeansImplicitUse]
    public sealed class PublicAPIAttribute : Attribute
    {
        public PublicAPIAttribute()
        {
            
        }

        public PublicAPIAttribute(string comment)
        {
            
        }
    }

    /// <summary>
    /// Allowed on parameters only and carries no data.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter, Inherited = true)]
    public sealed class InstantHandleAttribute : Attribute
    {
        
    }
}
