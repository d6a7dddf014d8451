/*
 * Reads a whole file from the local path given as the single string argument and returns its
 * bytes. An empty path and any read failure become exceptions whose message names the path, and
 * read failures keep the underlying error as the inner exception.
 */
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /*
     * Loads file from a local disk into SELVANO ECM as binary content
     */
    public class loadfilefromdisk : ExpressionFunctionBase
    {
        public loadfilefromdisk(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 1, new string[] { "string" }, true)
        {
        }

        public override object evaluate()
        {
            string fileLocation = (string)parameters[0];
            if (string.IsNullOrEmpty(fileLocation))
                throw new Exception("Provided file location is empty in LoadFileFromDisk");

            try
            {
                // The whole file is loaded into memory at once. The more specific not-found catch
                // has to stay ahead of the general one, or it would never be reached.
                return File.ReadAllBytes(fileLocation);
            }
            catch (FileNotFoundException e)
            {
                throw new Exception("Tried to read file \"" + fileLocation + "\" which was not found", e);
            }
            catch (Exception e)
            {
                throw new Exception("Tried to read file \"" + fileLocation + "\" and an error was encountered", e);
            }
        }
    }
}
