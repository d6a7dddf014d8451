/*
 * Fetches a graph image for an object id through the web services client and returns its width and
 * height in pixels as a two-element int array. "type=png" is appended unless the extra parameters
 * already name a type. A missing graph or empty content yields {0, 0} rather than an error.
 */
using SELVANO.SELVANOSuite.SELVANOWebServices;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class qprgraphdimensions : ExpressionFunctionBase
    {
        public qprgraphdimensions(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 2, new string[] { "string", "string" }, false)
        { }

        public override object evaluate()
        {
            string objectId = (string)parameters[0];
            if (string.IsNullOrEmpty(objectId))
                throw new Exception("ObjectId is null in SelvanoGraphDimensions");

            string additionalParameters = (string)parameters[1];
            if (additionalParameters == null) additionalParameters = "";

            // The check ignores case, so "Type=svg" is kept as given. Empty input becomes just
            // "type=png", and "w=400" becomes "w=400,type=png".
            if (!additionalParameters.ToLower().Contains("type="))
                additionalParameters = additionalParameters + (additionalParameters != "" ? "," : "") + "type=png";

            // Graphs may be bindings
            if (objectId.Contains(",")) objectId = objectId.Substring(0, objectId.IndexOf(","));

            BinaryData graph = context.getWebServicesClient().getGraph(objectId, additionalParameters);
            if (graph == null || graph.Content == null) return new int[] { 0, 0 };

            // Get dimensions
            using (MemoryStream ms = new MemoryStream(graph.Content))
            using (Image image = Image.FromStream(ms))
                return new int[] { image.Width, image.Height };
        }
    }
}
