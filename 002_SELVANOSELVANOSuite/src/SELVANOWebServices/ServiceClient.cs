using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;
using System.Threading.Tasks;

namespace SELVANO.SELVANOSuite.SELVANOWebServices
{
    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class ServiceClient : ClientBase<IService>, IService
    {
        public ServiceClient()
        {
        }

        public ServiceClient(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        /// <inheritdoc />
        public string QueryObjectsAsXml(string sessionId, string query, string criteria, string sortBy, string attributes, string options)
        {
            return Channel.QueryObjectsAsXml(sessionId, query, criteria, sortBy, attributes, options);
        }

        /// <inheritdoc />
        public Task<string> QueryObjectsAsXmlAsync(string sessionId, string query, string criteria, string sortBy, string attributes, string options)
        {
            return Channel.QueryObjectsAsXmlAsync(sessionId, query, criteria, sortBy, attributes, options);
        }

        /// <inheritdoc />
        public ResultSet QueryObjects(string sessionId, string query, string criteria, string sortBy, string attributes, string options)
        {
            return Channel.QueryObjects(sessionId, query, criteria, sortBy, attributes, options);
        }

        /// <inheritdoc />
        public Task<ResultSet> QueryObjectsAsync(string sessionId, string query, string criteria, string sortBy, string attributes, string options)
        {
            return Channel.QueryObjectsAsync(sessionId, query, criteria, sortBy, attributes, options);
        }

        /// <inheritdoc />
        public string[] QueryObjectIds(string sessionId, string query, string criteria, string sortBy, string options)
        {
            return Channel.QueryObjectIds(sessionId, query, criteria, sortBy, options);
        }

        /// <inheritdoc />
        public Task<string[]> QueryObjectIdsAsync(string sessionId, string query, string criteria, string sortBy, string options)
        {
            return Channel.QueryObjectIdsAsync(sessionId, query, criteria, sortBy, options);
        }

        /// <inheritdoc />
        public string GetAttributeAsString(string sessionId, string objectId, string attribute, string options)
        {
            return Channel.GetAttributeAsString(sessionId, objectId, attribute, options);
        }

        /// <inheritdoc />
        public Task<string> GetAttributeAsStringAsync(string sessionId, string objectId, string attribute, string options)
        {
            return Channel.GetAttributeAsStringAsync(sessionId, objectId, attribute, options);
        }

        /// <inheritdoc />
        public string PerformObjectOperation(string sessionId, string objectId, string operation, string options)
        {
            return Channel.PerformObjectOperation(sessionId, objectId, operation, options);
        }

        /// <inheritdoc />
        public Task<string> PerformObjectOperationAsync(string sessionId, string objectId, string operation, string options)
        {
            return Channel.PerformObjectOperationAsync(sessionId, objectId, operation, options);
        }

        /// <inheritdoc />
        public System.Collections.Generic.KeyValuePair<string, string>[] GetAttributesAsStringDictionary(string sessionId, string objectId, string attributes, string options)
        {
            return Channel.GetAttributesAsStringDictionary(sessionId, objectId, attributes, options);
        }

        /// <inheritdoc />
        public Task<System.Collections.Generic.KeyValuePair<string, string>[]> GetAttributesAsStringDictionaryAsync(string sessionId, string objectId, string attributes, string options)
        {
            return Channel.GetAttributesAsStringDictionaryAsync(sessionId, objectId, attributes, options);
        }

        /// <inheritdoc />
        public string GetPortalUrl(string sessionId, string objectId, string viewName, string options)
        {
            return Channel.GetPortalUrl(sessionId, objectId, viewName, options);
        }

        /// <inheritdoc />
        public Task<string> GetPortalUrlAsync(string sessionId, string objectId, string viewName, string options)
        {
            return Channel.GetPortalUrlAsync(sessionId, objectId, viewName, options);
        }

        /// <inheritdoc />
        public string CreateObject(string sessionId, string namespaceId, string objectTypeName, string name, string parentIds, string[][] attributes, string options)
        {
            return Channel.CreateObject(sessionId, namespaceId, objectTypeName, name, parentIds, attributes, options);
        }

        /// <inheritdoc />
        public Task<string> CreateObjectAsync(string sessionId, string namespaceId, string objectTypeName, string name, string parentIds, string[][] attributes, string options)
        {
            return Channel.CreateObjectAsync(sessionId, namespaceId, objectTypeName, name, parentIds, attributes, options);
        }

        /// <inheritdoc />
        public string CreateCopy(string sessionId, string objectIds, string parentIds, string[][] attributes, string options)
        {
            return Channel.CreateCopy(sessionId, objectIds, parentIds, attributes, options);
        }

        /// <inheritdoc />
        public Task<string> CreateCopyAsync(string sessionId, string objectIds, string parentIds, string[][] attributes, string options)
        {
            return Channel.CreateCopyAsync(sessionId, objectIds, parentIds, attributes, options);
        }

        /// <inheritdoc />
        public string CreateWorkflowTicket(string sessionId, string targetId, string workflowId, string options)
        {
            return Channel.CreateWorkflowTicket(sessionId, targetId, workflowId, options);
        }

        /// <inheritdoc />
        public Task<string> CreateWorkflowTicketAsync(string sessionId, string targetId, string workflowId, string options)
        {
            return Channel.CreateWorkflowTicketAsync(sessionId, targetId, workflowId, options);
        }

        /// <inheritdoc />
        public void DeleteObject(string sessionId, string objectIds, string options)
        {
            Channel.DeleteObject(sessionId, objectIds, options);
        }

        /// <inheritdoc />
        public Task DeleteObjectAsync(string sessionId, string objectIds, string options)
        {
            return Channel.DeleteObjectAsync(sessionId, objectIds, options);
        }

        /// <inheritdoc />
        public void AddReference(string sessionId, string objectIds, string referenceAttribute, string targetObjectIds, string options)
        {
            Channel.AddReference(sessionId, objectIds, referenceAttribute, targetObjectIds, options);
        }

        /// <inheritdoc />
        public Task AddReferenceAsync(string sessionId, string objectIds, string referenceAttribute, string targetObjectIds, string options)
        {
            return Channel.AddReferenceAsync(sessionId, objectIds, referenceAttribute, targetObjectIds, options);
        }

        /// <inheritdoc />
        public void RemoveReference(string sessionId, string objectIds, string referenceAttribute, string targetObjectIds, string options)
        {
            Channel.RemoveReference(sessionId, objectIds, referenceAttribute, targetObjectIds, options);
        }

        /// <inheritdoc />
        public Task RemoveReferenceAsync(string sessionId, string objectIds, string referenceAttribute, string targetObjectIds, string options)
        {
            return Channel.RemoveReferenceAsync(sessionId, objectIds, referenceAttribute, targetObjectIds, options);
        }

        /// <inheritdoc />
        public void SetAttribute(string sessionId, string objectIds, string attribute, string value, string options)
        {
            Channel.SetAttribute(sessionId, objectIds, attribute, value, options);
        }

        /// <inheritdoc />
        public Task SetAttributeAsync(string sessionId, string objectIds, string attribute, string value, string options)
        {
            return Channel.SetAttributeAsync(sessionId, objectIds, attribute, value, options);
        }

        /// <inheritdoc />
        public void SetAttributes(string sessionId, string objectIds, string[][] attributes, string options)
        {
            Channel.SetAttributes(sessionId, objectIds, attributes, options);
        }

        /// <inheritdoc />
        public Task SetAttributesAsync(string sessionId, string objectIds, string[][] attributes, string options)
        {
            return Channel.SetAttributesAsync(sessionId, objectIds, attributes, options);
        }

        /// <inheritdoc />
        public void SetSCMeasureValuesForModel(string sessionId, string model, string[][] values, string options)
        {
            Channel.SetSCMeasureValuesForModel(sessionId, model, values, options);
        }

        /// <inheritdoc />
        public Task SetSCMeasureValuesForModelAsync(string sessionId, string model, string[][] values, string options)
        {
            return Channel.SetSCMeasureValuesForModelAsync(sessionId, model, values, options);
        }

        /// <inheritdoc />
        public void SetSCMeasureValuesForMeasure(string sessionId, string measureId, string[][] values, string options)
        {
            Channel.SetSCMeasureValuesForMeasure(sessionId, measureId, values, options);
        }

        /// <inheritdoc />
        public Task SetSCMeasureValuesForMeasureAsync(string sessionId, string measureId, string[][] values, string options)
        {
            return Channel.SetSCMeasureValuesForMeasureAsync(sessionId, measureId, values, options);
        }

        /// <inheritdoc />
        public void SetAccessLevel(string sessionId, string objectIds, string userIds, AccessLevel accessLevel, bool removeAccess, string options)
        {
            Channel.SetAccessLevel(sessionId, objectIds, userIds, accessLevel, removeAccess, options);
        }

        /// <inheritdoc />
        public Task SetAccessLevelAsync(string sessionId, string objectIds, string userIds, AccessLevel accessLevel, bool removeAccess, string options)
        {
            return Channel.SetAccessLevelAsync(sessionId, objectIds, userIds, accessLevel, removeAccess, options);
        }

        /// <inheritdoc />
        public void SetBinaryData(string sessionId, string objectIds, string attribute, BinaryData value, string options)
        {
            Channel.SetBinaryData(sessionId, objectIds, attribute, value, options);
        }

        /// <inheritdoc />
        public Task SetBinaryDataAsync(string sessionId, string objectIds, string attribute, BinaryData value, string options)
        {
            return Channel.SetBinaryDataAsync(sessionId, objectIds, attribute, value, options);
        }

        /// <inheritdoc />
        public string SetBinaryDataAsStream(Stream stream)
        {
            return Channel.SetBinaryDataAsStream(stream);
        }

        /// <inheritdoc />
        public Task<string> SetBinaryDataAsStreamAsync(Stream stream)
        {
            return Channel.SetBinaryDataAsStreamAsync(stream);
        }

        /// <inheritdoc />
        public BinaryData GetBinaryData(string sessionId, string objectId, string attribute, string options)
        {
            return Channel.GetBinaryData(sessionId, objectId, attribute, options);
        }

        /// <inheritdoc />
        public Task<BinaryData> GetBinaryDataAsync(string sessionId, string objectId, string attribute, string options)
        {
            return Channel.GetBinaryDataAsync(sessionId, objectId, attribute, options);
        }

        /// <inheritdoc />
        public Stream GetBinaryDataAsStream(string sessionId, string objectId, string attribute, string options)
        {
            return Channel.GetBinaryDataAsStream(sessionId, objectId, attribute, options);
        }

        /// <inheritdoc />
        public Task<System.IO.Stream> GetBinaryDataAsStreamAsync(string sessionId, string objectId, string attribute, string options)
        {
            return Channel.GetBinaryDataAsStreamAsync(sessionId, objectId, attribute, options);
        }

        /// <inheritdoc />
        public BinaryData GetGraph(string sessionId, string objectId, string options)
        {
            return Channel.GetGraph(sessionId, objectId, options);
        }
        
        /// <inheritdoc />
        public Task<BinaryData> GetGraphAsync(string sessionId, string objectId, string options)
        {
            return Channel.GetGraphAsync(sessionId, objectId, options);
        }
        
        /// <inheritdoc />
        public Stream GetGraphAsStream(string sessionId, string objectId, string options)
        {
            return Channel.GetGraphAsStream(sessionId, objectId, options);
        }
        
        /// <inheritdoc />
        public Task<Stream> GetGraphAsStreamAsync(string sessionId, string objectId, string options)
        {
            return Channel.GetGraphAsStreamAsync(sessionId, objectId, options);
        }

        /// <inheritdoc />
        public string[] PowerPointGetObjectIds(string sessionId)
        {
            return Channel.PowerPointGetObjectIds(sessionId);
        }

        /// <inheritdoc />
        public Task<string[]> PowerPointGetObjectIdsAsync(string sessionId)
        {
            return Channel.PowerPointGetObjectIdsAsync(sessionId);
        }

        /// <inheritdoc />
        public void PowerPointAddSlides(string sessionId, string slideshowId, string templateId, string[] objects, string[] types, string[] options)
        {
            Channel.PowerPointAddSlides(sessionId, slideshowId, templateId, objects, types, options);
        }

        /// <inheritdoc />
        public Task PowerPointAddSlidesAsync(string sessionId, string slideshowId, string templateId, string[] objects, string[] types, string[] options)
        {
            return Channel.PowerPointAddSlidesAsync(sessionId, slideshowId, templateId, objects, types, options);
        }

        /// <inheritdoc />
        public Stream PowerPointGetSlideshowAsStream(string sessionId, string slideshowId, string cultureInfo)
        {
            return Channel.PowerPointGetSlideshowAsStream(sessionId, slideshowId, cultureInfo);
        }

        /// <inheritdoc />
        public Task<Stream> PowerPointGetSlideshowAsStreamAsync(string sessionId, string slideshowId, string cultureInfo)
        {
            return Channel.PowerPointGetSlideshowAsStreamAsync(sessionId, slideshowId, cultureInfo);
        }

        /// <inheritdoc />
        public bool PowerPointIsBinaryValidFile(string sessionId, string slideshowId)
        {
            return Channel.PowerPointIsBinaryValidFile(sessionId, slideshowId);
        }

        /// <inheritdoc />
        public Task<bool> PowerPointIsBinaryValidFileAsync(string sessionId, string slideshowId)
        {
            return Channel.PowerPointIsBinaryValidFileAsync(sessionId, slideshowId);
        }

        /// <inheritdoc />
        public int PowerPointGetSlideAmount(string sessionId, string slideshowId)
        {
            return Channel.PowerPointGetSlideAmount(sessionId, slideshowId);
        }

        /// <inheritdoc />
        public Task<int> PowerPointGetSlideAmountAsync(string sessionId, string slideshowId)
        {
            return Channel.PowerPointGetSlideAmountAsync(sessionId, slideshowId);
        }

        /// <inheritdoc />
        public Stream PowerPointGetPreviewImageAsStream(string sessionId, string slideshowId, int slideIndex)
        {
            return Channel.PowerPointGetPreviewImageAsStream(sessionId, slideshowId, slideIndex);
        }

        /// <inheritdoc />
        public Task<Stream> PowerPointGetPreviewImageAsStreamAsync(string sessionId, string slideshowId, int slideIndex)
        {
            return Channel.PowerPointGetPreviewImageAsStreamAsync(sessionId, slideshowId, slideIndex);
        }

        /// <inheritdoc />
        public void PowerPointEmptySlideshow(string sessionId, string slideshowId)
        {
            Channel.PowerPointEmptySlideshow(sessionId, slideshowId);
        }

        /// <inheritdoc />
        public Task PowerPointEmptySlideshowAsync(string sessionId, string slideshowId)
        {
            return Channel.PowerPointEmptySlideshowAsync(sessionId, slideshowId);
        }

        /// <inheritdoc />
        public void PowerPointRemoveSlides(string sessionId, string slideshowId, int[] slideList)
        {
            Channel.PowerPointRemoveSlides(sessionId, slideshowId, slideList);
        }

        /// <inheritdoc />
        public Task PowerPointRemoveSlidesAsync(string sessionId, string slideshowId, int[] slideList)
        {
            return Channel.PowerPointRemoveSlidesAsync(sessionId, slideshowId, slideList);
        }

        /// <inheritdoc />
        public void PowerPointMoveSlides(string sessionId, string slideshowId, int[] slideList, int targetIdx)
        {
            Channel.PowerPointMoveSlides(sessionId, slideshowId, slideList, targetIdx);
        }

        /// <inheritdoc />
        public Task PowerPointMoveSlidesAsync(string sessionId, string slideshowId, int[] slideList, int targetIdx)
        {
            return Channel.PowerPointMoveSlidesAsync(sessionId, slideshowId, slideList, targetIdx);
        }

        /// <inheritdoc />
        public void PowerPointAppendSlideshows(string sessionId, string toSlideshowId, string fromSlideshowId)
        {
            Channel.PowerPointAppendSlideshows(sessionId, toSlideshowId, fromSlideshowId);
        }

        /// <inheritdoc />
        public Task PowerPointAppendSlideshowsAsync(string sessionId, string toSlideshowId, string fromSlideshowId)
        {
            return Channel.PowerPointAppendSlideshowsAsync(sessionId, toSlideshowId, fromSlideshowId);
        }

        /// <inheritdoc />
        public void GenerateWordReport(string sessionId, string templateId, int reportingFileType)
        {
            Channel.GenerateWordReport(sessionId, templateId, reportingFileType);
        }

        /// <inheritdoc />
        public Task GenerateWordReportAsync(string sessionId, string templateId, int reportingFileType)
        {
            return Channel.GenerateWordReportAsync(sessionId, templateId, reportingFileType);
        }

        /// <inheritdoc />
        public string Authenticate(string logOnName, string password)
        {
            return Channel.Authenticate(logOnName, password);
        }

        /// <inheritdoc />
        public Task<string> AuthenticateAsync(string logOnName, string password)
        {
            return Channel.AuthenticateAsync(logOnName, password);
        }

        /// <inheritdoc />
        public string AuthenticateAndCheckLicense(string logOnName, string password, int productBitIndex)
        {
            return Channel.AuthenticateAndCheckLicense(logOnName, password, productBitIndex);
        }

        /// <inheritdoc />
        public Task<string> AuthenticateAndCheckLicenseAsync(string logOnName, string password, int productBitIndex)
        {
            return Channel.AuthenticateAndCheckLicenseAsync(logOnName, password, productBitIndex);
        }

        /// <inheritdoc />
        public bool CheckLicense(ConstantFeatureLicense productIndex)
        {
            return Channel.CheckLicense(productIndex);
        }

        /// <inheritdoc />
        public Task<bool> CheckLicenseAsync(ConstantFeatureLicense productIndex)
        {
            return Channel.CheckLicenseAsync(productIndex);
        }

        /// <inheritdoc />
        public string LocalizeText(string sessionId, string text, string cultureInfo)
        {
            return Channel.LocalizeText(sessionId, text, cultureInfo);
        }

        /// <inheritdoc />
        public Task<string> LocalizeTextAsync(string sessionId, string text, string cultureInfo)
        {
            return Channel.LocalizeTextAsync(sessionId, text, cultureInfo);
        }

        /// <inheritdoc />
        public void LogOff(string sessionId)
        {
            Channel.LogOff(sessionId);
        }

        /// <inheritdoc />
        public Task LogOffAsync(string sessionId)
        {
            return Channel.LogOffAsync(sessionId);
        }
    }
}
