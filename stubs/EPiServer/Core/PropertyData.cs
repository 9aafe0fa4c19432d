// Stand-in for the CMS's property model: the property base class, the built-in property types,
// the per-page property collection and the registry that maps property types to their controls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using EPiServer.Web.PropertyControls;

namespace EPiServer.Core
{
    public enum PropertyDataType { Boolean, Number, FloatNumber, PageType, PageReference, Date, String, LongString, Category, LinkCollection }

    public enum TableRowLayout { Default, Wide }

    /// <summary>A control that shows or edits one property.</summary>
    public interface IPropertyControl
    {
        PropertyData PropertyData { get; set; }
        WebControl AttributeSourceControl { get; set; }
        bool EditMode { get; set; }
        TableRowLayout RowLayout { get; }
        void ApplyEditChanges();
    }

    [Serializable]
    public abstract class PropertyData
    {
        private object _value;

        public string Name { get; set; }
        /// <summary>The caption given in the page type definition.</summary>
        public string DisplayName { get; set; }
        public bool IsReadOnly { get; set; }
        public abstract PropertyDataType Type { get; }

        public virtual object Value
        {
            get { return _value; }
            set
            {
                ThrowIfReadOnly();
                _value = (value is string && (string)value == string.Empty) ? null : value;
            }
        }

        public bool IsNull { get { return Value == null; } }

        public void ThrowIfReadOnly()
        {
            if (IsReadOnly) throw new NotSupportedException("The property " + Name + " is read-only.");
        }

        public abstract void ParseToSelf(string value);

        /// <summary>The value as stored in the content file.</summary>
        public virtual string ToRawString()
        {
            return Value == null ? null : Convert.ToString(Value, CultureInfo.InvariantCulture);
        }

        public virtual string ToWebString()
        {
            return Value == null ? string.Empty : Value.ToString();
        }

        public override string ToString() { return ToWebString(); }

        public virtual string TranslateDisplayName()
        {
            return LanguageManager.Instance.TranslateFallback("/propertydefinitions/" + Name + "/caption", DisplayName ?? Name);
        }

        public virtual IPropertyControl CreatePropertyControl()
        {
            return PropertyControlClassFactory.Instance.CreatePropertyControl(this);
        }

        public PropertyData Copy()
        {
            PropertyData copy = (PropertyData)MemberwiseClone();
            copy.IsReadOnly = false;
            return copy;
        }
    }

    [Serializable]
    public class PropertyString : PropertyData
    {
        public PropertyString() { }
        public PropertyString(string value) { Value = value; }
        public override PropertyDataType Type { get { return PropertyDataType.String; } }
        public override void ParseToSelf(string value) { Value = value; }
    }

    [Serializable]
    public class PropertyLongString : PropertyString
    {
        public override PropertyDataType Type { get { return PropertyDataType.LongString; } }
        public virtual EPiServer.Editor.EditorToolOption EditorToolOptions { get; set; }
    }

    [Serializable]
    public class PropertyNumber : PropertyData
    {
        public PropertyNumber() { }
        public PropertyNumber(int value) { Value = value; }
        public override PropertyDataType Type { get { return PropertyDataType.Number; } }
        public override void ParseToSelf(string value)
        {
            Value = string.IsNullOrEmpty(value) ? (object)null : int.Parse(value, CultureInfo.InvariantCulture);
        }
    }

    [Serializable]
    public class PropertyBoolean : PropertyData
    {
        public PropertyBoolean() { }
        public PropertyBoolean(bool value) { Value = value; }
        public override PropertyDataType Type { get { return PropertyDataType.Boolean; } }
        public override void ParseToSelf(string value)
        {
            Value = string.IsNullOrEmpty(value) ? (object)null : bool.Parse(value);
        }
    }

    [Serializable]
    public class PropertyDate : PropertyData
    {
        public override PropertyDataType Type { get { return PropertyDataType.Date; } }

        public DateTime Date
        {
            get { return Value is DateTime ? (DateTime)Value : DateTime.MinValue; }
            set { Value = value; }
        }

        /// <summary>Takes a date, or a whole number of days from today (the sample content's relative dates).</summary>
        public override void ParseToSelf(string value)
        {
            // A whole number such as "-30" becomes the current time less 30 days. The CMS's
            // PropertyDate reads only dates and does not take such numbers.
            int days;
            if (string.IsNullOrEmpty(value))
                Value = null;
            else if (int.TryParse(value, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out days))
                Value = DateTime.Now.AddDays(days);
            else
                Value = DateTime.Parse(value, CultureInfo.InvariantCulture);
        }

        public override string ToRawString()
        {
            return Value == null ? null : Date.ToString("s", CultureInfo.InvariantCulture);
        }
    }

    [Serializable]
    public class PropertyPageReference : PropertyData
    {
        public PropertyPageReference() { }
        public PropertyPageReference(PageReference pageLink) { Value = pageLink; }
        public override PropertyDataType Type { get { return PropertyDataType.PageReference; } }
        public override void ParseToSelf(string value)
        {
            PageReference pageLink = PageReference.Parse(value);
            Value = PageReference.IsNullOrEmpty(pageLink) ? null : pageLink;
        }
    }

    [Serializable]
    public class PropertyGuid : PropertyData
    {
        public override PropertyDataType Type { get { return PropertyDataType.String; } }
        public override void ParseToSelf(string value)
        {
            Value = string.IsNullOrEmpty(value) ? (object)null : new Guid(value);
        }
    }

    /// <summary>The properties of one page, by name; a missing name gives null.</summary>
    [Serializable]
    public class PropertyDataCollection : KeyedCollection<string, PropertyData>
    {
        public PropertyDataCollection() : base(StringComparer.OrdinalIgnoreCase) { }

        protected override string GetKeyForItem(PropertyData item) { return item.Name; }

        public new PropertyData this[string name]
        {
            get { return Contains(name) ? base[name] : null; }
            set
            {
                value.Name = name;
                if (Contains(name)) Remove(name);
                Add(value);
            }
        }
    }

    /// <summary>Which control shows a property type: registered mappings first, else the type's own default.</summary>
    public class PropertyControlClassFactory
    {
        private static readonly PropertyControlClassFactory _instance = new PropertyControlClassFactory();
        private readonly Dictionary<Type, Type> _classes = new Dictionary<Type, Type>();

        public static PropertyControlClassFactory Instance { get { return _instance; } }

        public void RegisterClass(Type propertyType, Type controlType)
        {
            lock (_classes) _classes[propertyType] = controlType;
        }

        public IPropertyControl CreatePropertyControl(PropertyData property)
        {
            lock (_classes)
            {
                for (Type t = property.GetType(); t != null; t = t.BaseType)
                    if (_classes.ContainsKey(t))
                        return (IPropertyControl)Activator.CreateInstance(_classes[t]);
            }
            if (property is EPiServer.SpecializedProperties.PropertyXhtmlString)
                return new PropertyXhtmlStringControl();
            if (property is PropertyPageReference)
                return new PropertyPageReferenceControl();
            return new PropertyTextBoxControl();
        }
    }
}
