/*
 * Data contracts for web-service results. GenericElement holds the child array and the change
 * notification, and ResultObject, ValueElement and Element add string and array members. Each
 * setter raises PropertyChanged with its own property name when a different reference is assigned.
 * Elements nest through ChildElements, so a result object's values and a structured value's
 * elements form a tree. IExtensibleDataObject keeps members the contract does not declare, so
 * DataContractSerializer can read them and write them back.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace SELVANO.SELVANOSuite.SELVANOWebServices
{
    /// <summary>
    /// KnownType lets a ChildElements array, declared as GenericElement, carry the listed derived
    /// contracts when serialized.
    /// </summary>
    [Serializable]
    [DataContract(Name = "GenericElement", Namespace = "http://www.selvano.com/ns/")]
    [KnownType(typeof(ResultSet))]
    [KnownType(typeof(ResultObject))]
    [KnownType(typeof(ValueElement))]
    [KnownType(typeof(Element))]
    public class GenericElement : IExtensibleDataObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Excluded from binary serialization under [Serializable]; only the data contract
        /// serializer uses it, through ExtensionData.
        /// </summary>
        [NonSerialized] private ExtensionDataObject extensionDataField;

        /// <summary>
        /// OptionalField lets binary deserialization accept data that was written without this
        /// field.
        /// </summary>
        [OptionalField] private GenericElement[] ChildElementsField;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Hidden from property grids and designers.
        /// </summary>
        [Browsable(false)]
        public ExtensionDataObject ExtensionData
        {
            get
            {
                return extensionDataField;
            }
            set
            {
                extensionDataField = value;
            }
        }

        [DataMember]
        public GenericElement[] ChildElements
        {
            get
            {
                return ChildElementsField;
            }
            set
            {
                // The test is by reference, so assigning the same array raises nothing, while a
                // new array with the same contents raises PropertyChanged.
                if (!ReferenceEquals(ChildElementsField, value))
                {
                    ChildElementsField = value;
                    RaisePropertyChanged("ChildElements");
                }
            }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            // Copied to a local so that a handler removed between the null check and the call
            // cannot leave a null delegate to invoke.
            PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if (!ReferenceEquals(propertyChanged, null))
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// An object of a result set; its ChildElements are the ValueElements of the queried attributes.
    /// </summary>
    [Serializable]
    [DataContract(Name = "ResultObject", Namespace = "http://www.selvano.com/ns/")]
    public class ResultObject : GenericElement
    {
        /// <summary>
        /// The object's identifier as the service sends it.
        /// </summary>
        [OptionalField] private string IdField;

        [DataMember]
        public string Id
        {
            get
            {
                return IdField;
            }
            set
            {
                // Strings are also compared by reference, so an equal string from another source
                // may still raise PropertyChanged.
                if (!ReferenceEquals(IdField, value))
                {
                    IdField = value;
                    RaisePropertyChanged("Id");
                }
            }
        }
    }

    /// <summary>
    /// An attribute value; a structured value holds Elements in its ChildElements.
    /// </summary>
    [Serializable]
    [DataContract(Name = "ValueElement", Namespace = "http://www.selvano.com/ns/")]
    public class ValueElement : GenericElement
    {
        [OptionalField] private string NameField;

        /// <summary>
        /// The value as text; a structured value keeps its parts in ChildElements instead.
        /// </summary>
        [OptionalField] private string ValueField;

        [DataMember]
        public string Name
        {
            get
            {
                return NameField;
            }
            set
            {
                if (!ReferenceEquals(NameField, value))
                {
                    NameField = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        [DataMember]
        public string Value
        {
            get
            {
                return ValueField;
            }
            set
            {
                if (!ReferenceEquals(ValueField, value))
                {
                    ValueField = value;
                    RaisePropertyChanged("Value");
                }
            }
        }
    }

    /// <summary>
    /// A named element of a structured value, with its attributes.
    /// </summary>
    [Serializable]
    [DataContract(Name = "Element", Namespace = "http://www.selvano.com/ns/")]
    public class Element : GenericElement
    {
        /// <summary>
        /// The attributes of this element, each a ValueElement with a name and a value.
        /// </summary>
        [OptionalField] private ValueElement[] AttributesField;

        [OptionalField] private string NameField;

        [DataMember]
        public ValueElement[] Attributes
        {
            get
            {
                return AttributesField;
            }
            set
            {
                if (!ReferenceEquals(AttributesField, value))
                {
                    // Only the array reference is stored; changes inside the array raise nothing.
                    AttributesField = value;
                    RaisePropertyChanged("Attributes");
                }
            }
        }

        [DataMember]
        public string Name
        {
            get
            {
                return NameField;
            }
            set
            {
                if (!ReferenceEquals(NameField, value))
                {
                    NameField = value;
                    RaisePropertyChanged("Name");
                }
            }
        }
    }

    /// <summary>
    /// The detail of a fault the web services return.
    /// </summary>
    [Serializable]
    [DataContract(Name = "SelvanoException", Namespace = "http://www.selvano.com/ns/")]
    public class SelvanoException
    {
    }
}
