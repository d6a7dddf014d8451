using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace SELVANO.SELVANOSuite.SELVANOWebServices
{
    [DebuggerStepThrough]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [Serializable]
    [DataContract(Name = "ResultSet", Namespace = "http://www.selvano.com/ns/")]
    public class ResultSet : GenericElement
    {
        #region Private Fields

        [OptionalField] private int FirstIndexField;

        [OptionalField] private int MaxCountField;

        [OptionalField] private int TotalResultsField;

        [OptionalField] private int TotalResultsReturnedField;

        #endregion Private Fields

        #region Public Properties

        [DataMember]
        public int FirstIndex
        {
            get
            {
                return FirstIndexField;
            }
            set
            {
                if (!FirstIndexField.Equals(value))
                {
                    FirstIndexField = value;
                    RaisePropertyChanged("FirstIndex");
                }
            }
        }

        [DataMember]
        public int MaxCount
        {
            get
            {
                return MaxCountField;
            }
            set
            {
                if (!MaxCountField.Equals(value))
                {
                    MaxCountField = value;
                    RaisePropertyChanged("MaxCount");
                }
            }
        }

        [DataMember]
        public int TotalResults
        {
            get
            {
                return TotalResultsField;
            }
            set
            {
                if (!TotalResultsField.Equals(value))
                {
                    TotalResultsField = value;
                    RaisePropertyChanged("TotalResults");
                }
            }
        }

        [DataMember]
        public int TotalResultsReturned
        {
            get
            {
                return TotalResultsReturnedField;
            }
            set
            {
                if (!TotalResultsReturnedField.Equals(value))
                {
                    TotalResultsReturnedField = value;
                    RaisePropertyChanged("TotalResultsReturned");
                }
            }
        }
    }

    #endregion Public Properties

    [DebuggerStepThrough]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [Serializable]
    [DataContract(Name = "BinaryData", Namespace = "http://www.selvano.com/ns/")]
    public class BinaryData : IExtensibleDataObject, INotifyPropertyChanged
    {
        [NonSerialized] private ExtensionDataObject extensionDataField;

        [OptionalField] private byte[] ContentField;

        [OptionalField] private string FileNameField;

        [OptionalField] private string MimeTypeField;

        #region Public Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Public Events

        #region Public Properties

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
        public byte[] Content
        {
            get
            {
                return ContentField;
            }
            set
            {
                if (!ReferenceEquals(ContentField, value))
                {
                    ContentField = value;
                    RaisePropertyChanged("Content");
                }
            }
        }

        [DataMember]
        public string FileName
        {
            get
            {
                return FileNameField;
            }
            set
            {
                if (!ReferenceEquals(FileNameField, value))
                {
                    FileNameField = value;
                    RaisePropertyChanged("FileName");
                }
            }
        }

        [DataMember]
        public string MimeType
        {
            get
            {
                return MimeTypeField;
            }
            set
            {
                if (!ReferenceEquals(MimeTypeField, value))
                {
                    MimeTypeField = value;
                    RaisePropertyChanged("MimeType");
                }
            }
        }

        #endregion Public Properties

        #region Protected Methods

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if (!ReferenceEquals(propertyChanged, null))
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion Protected Methods
    }
}
