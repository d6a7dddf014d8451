// Stand-in for the suite's web services, a WCF service that cannot be had here: a small working
// replacement server. It answers the operations this project calls (SOAP 1.2 over HTTP, as the WCF
// WSHttpBinding client sends them with security mode none) on 127.0.0.1 at the port it is given,
// and keeps its objects in the XML data file it is given: read at start, written back after each
// change. Start: dotnet Stubs.dll <port> <data file>
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace WebServicesStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("Usage: Stubs <port> <data file>");
                Environment.Exit(1);
            }
            string address = "http://127.0.0.1:" + int.Parse(args[0], CultureInfo.InvariantCulture) + "/";
            StandInService service = new StandInService(args[1], address);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(address);
            listener.Start();
            Console.WriteLine("Web services stand-in listening on " + address);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    service.Handle(context);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Request failed: " + e.Message);
                }
                finally
                {
                    context.Response.Close();
                }
            }
        }
    }

    /// <summary>
    /// A failure that goes back to the caller as a SOAP fault.
    /// </summary>
    public class StandInFault : Exception
    {
        public StandInFault(string message) : base(message) { }
    }

    public class StandInService
    {
        private static readonly XNamespace S = "http://www.w3.org/2003/05/soap-envelope";
        private static readonly XNamespace A = "http://www.w3.org/2005/08/addressing";
        private static readonly XNamespace NS = "http://www.selvano.com/ns/";
        private static readonly XNamespace I = "http://www.w3.org/2001/XMLSchema-instance";
        private static readonly XNamespace ARRAYS = "http://schemas.microsoft.com/2003/10/Serialization/Arrays";
        private static readonly string[] KNOWN_OPERATIONS = { "validate", "recalculate", "publish" };

        private readonly string dataFile;
        private readonly string address;
        private readonly XDocument data;
        private readonly Dictionary<string, XElement> sessions = new Dictionary<string, XElement>();

        public StandInService(string dataFile, string address)
        {
            this.dataFile = dataFile;
            this.address = address;
            data = XDocument.Load(dataFile);
        }

        public void Handle(HttpListenerContext context)
        {
            XElement envelope = XDocument.Load(context.Request.InputStream).Root;
            string messageId = (string)envelope.Element(S + "Header")?.Element(A + "MessageID");
            // The operation is chosen only by the local name of the first Body child; neither that
            // element's namespace nor the Action header is checked, whereas a WCF service chooses
            // the operation by the request's WS-Addressing Action header.
            XElement operation = envelope.Element(S + "Body").Elements().First();
            string name = operation.Name.LocalName;
            XElement reply;
            try
            {
                XElement response = new XElement(NS + (name + "Response"));
                object result = invoke(name, operation);
                if (result is string)
                    response.Add(new XElement(NS + (name + "Result"), (string)result));
                else if (result is XElement)
                    response.Add(new XElement(NS + (name + "Result"), ((XElement)result).Attributes(), ((XElement)result).Nodes()));
                reply = this.envelope(NS.NamespaceName + "IService/" + name + "Response", messageId, response);
                context.Response.StatusCode = 200;
            }
            catch (Exception fault)
            {
                reply = this.envelope("http://www.w3.org/2005/08/addressing/soap/fault", messageId,
                    new XElement(S + "Fault",
                        new XElement(S + "Code", new XElement(S + "Value", "s:Receiver")),
                        new XElement(S + "Reason", new XElement(S + "Text", new XAttribute(XNamespace.Xml + "lang", "en"), fault.Message))));
                context.Response.StatusCode = 500;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(reply.ToString(SaveOptions.DisableFormatting));
            context.Response.ContentType = "application/soap+xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private XElement envelope(string action, string relatesTo, XElement body)
        {
            XElement header = new XElement(S + "Header", new XElement(A + "Action", new XAttribute(S + "mustUnderstand", "1"), action));
            if (relatesTo != null) header.Add(new XElement(A + "RelatesTo", relatesTo));
            return new XElement(S + "Envelope", new XAttribute(XNamespace.Xmlns + "s", S.NamespaceName), new XAttribute(XNamespace.Xmlns + "a", A.NamespaceName),
                new XAttribute(XNamespace.Xmlns + "i", I.NamespaceName), header, new XElement(S + "Body", body));
        }

        #region Request parameters

        private static string text(XElement operation, string name)
        {
            XElement element = operation.Elements().FirstOrDefault(e => e.Name.LocalName == name);
            if (element == null || (string)element.Attribute(I + "nil") == "true") return null;
            return element.Value;
        }

        private static string[][] table(XElement operation, string name)
        {
            XElement element = operation.Elements().FirstOrDefault(e => e.Name.LocalName == name);
            if (element == null) return new string[0][];
            return element.Elements().Select(row => row.Elements().Select(cell => (string)cell.Attribute(I + "nil") == "true" ? null : cell.Value).ToArray()).ToArray();
        }

        private static List<string> idList(string ids)
        {
            return (ids ?? "").Split(new[] { ',', '\n', '\r', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(id => id.Trim()).Where(id => id != "").ToList();
        }

        #endregion

        private object invoke(string name, XElement operation)
        {
            if (name == "Authenticate")
                return authenticate(text(operation, "logOnName"), text(operation, "password"));
            XElement user = sessionUser(text(operation, "sessionId"));
            switch (name)
            {
                case "QueryObjects":
                    return queryObjects(user, text(operation, "query"), text(operation, "criteria"), text(operation, "sortBy"), text(operation, "attributes"), text(operation, "options"));
                case "GetAttributeAsString":
                    return attributeValue(find(text(operation, "objectId")), text(operation, "attribute"));
                case "SetAttribute":
                    foreach (string id in idList(text(operation, "objectIds")))
                        setAttribute(find(id), text(operation, "attribute"), text(operation, "value"));
                    save();
                    return null;
                case "SetAttributes":
                    foreach (string id in idList(text(operation, "objectIds")))
                        foreach (string[] pair in table(operation, "attributes"))
                            setAttribute(find(id), pair[0], pair.Length > 1 ? pair[1] : "");
                    save();
                    return null;
                case "CreateObject":
                    return createObject(text(operation, "namespaceId"), text(operation, "objectTypeName"), text(operation, "name"), text(operation, "parentIds"), table(operation, "attributes"));
                case "DeleteObject":
                    foreach (string id in idList(text(operation, "objectIds")))
                        find(id).Remove();
                    save();
                    return null;
                case "PerformObjectOperation":
                    return performObjectOperation(find(text(operation, "objectId")), text(operation, "operation"));
                case "GetPortalUrl":
                    return address + "portal/" + find(text(operation, "objectId")).Attribute("id").Value + "?view=" + Uri.EscapeDataString(text(operation, "viewName") ?? "");
                case "GetBinaryData":
                    return binaryData(find(text(operation, "objectId")), text(operation, "attribute"));
                case "GetGraph":
                    return binaryData(find(text(operation, "objectId")), "graph");
                case "SetBinaryData":
                    XElement value = operation.Elements().First(e => e.Name.LocalName == "value");
                    foreach (string id in idList(text(operation, "objectIds")))
                        setBinaryData(find(id), text(operation, "attribute"), text(value, "Content"), text(value, "FileName"), text(value, "MimeType"));
                    save();
                    return null;
                case "SetSCMeasureValuesForModel":
                    setMeasureValues(text(operation, "model"), table(operation, "values"));
                    return null;
                default:
                    throw new StandInFault("Operation " + name + " is not supported by the stand-in");
            }
        }

        private void save()
        {
            data.Save(dataFile);
        }

        #region Objects

        private IEnumerable<XElement> objects()
        {
            return data.Root.Elements("object");
        }

        private XElement findOrNull(string id)
        {
            return objects().FirstOrDefault(o => string.Equals((string)o.Attribute("id"), id, StringComparison.OrdinalIgnoreCase));
        }

        private XElement find(string id)
        {
            XElement found = findOrNull((id ?? "").Trim());
            if (found == null) throw new StandInFault("Object \"" + id + "\" was not found");
            return found;
        }

        /// <summary>
        /// The attribute or binary element of an object with the given name, in any case.
        /// </summary>
        private static XElement child(XElement obj, string element, string name)
        {
            return obj.Elements(element).FirstOrDefault(e => string.Equals((string)e.Attribute("name"), name, StringComparison.OrdinalIgnoreCase));
        }

        private static readonly string[] FIELDS = { "id", "typename", "name", "parent" };

        /// <summary>
        /// An attribute of an object: a field (id, typename, name, parent) or an attribute element.
        /// A name such as name(locale="en") reads the attribute before the parenthesis.
        /// </summary>
        private string attributeValue(XElement obj, string attribute)
        {
            string name = attribute.Split('(')[0].Trim().ToLowerInvariant();
            if (FIELDS.Contains(name))
                return (string)obj.Attribute(name) ?? "";
            XElement element = child(obj, "attribute", name);
            return element == null ? "" : element.Value;
        }

        private void setAttribute(XElement obj, string attribute, string value)
        {
            string name = attribute.Trim().ToLowerInvariant();
            if (FIELDS.Contains(name))
            {
                if (name == "id") throw new StandInFault("Attribute id cannot be set");
                obj.SetAttributeValue(name, value ?? "");
                return;
            }
            XElement element = child(obj, "attribute", name);
            if (element == null) obj.Add(element = new XElement("attribute", new XAttribute("name", name)));
            element.Value = value ?? "";
        }

        private string createObject(string namespaceId, string typeName, string name, string parentIds, string[][] attributes)
        {
            if (string.IsNullOrEmpty(namespaceId) || string.IsNullOrEmpty(typeName))
                throw new StandInFault("Namespace and type name are needed to create an object");
            List<string> parents = idList(parentIds);
            foreach (string parent in parents) find(parent);
            int next = objects().Select(o => (string)o.Attribute("id"))
                .Where(id => id.StartsWith(namespaceId + ".", StringComparison.OrdinalIgnoreCase) && id.IndexOf('.', namespaceId.Length + 1) < 0)
                .Select(id => int.TryParse(id.Substring(namespaceId.Length + 1), out int n) ? n : 0).DefaultIfEmpty(0).Max() + 1;
            string newId = namespaceId + "." + next;
            XElement obj = new XElement("object", new XAttribute("id", newId), new XAttribute("typename", typeName), new XAttribute("name", name ?? ""),
                new XAttribute("parent", string.Join(",", parents)));
            data.Root.Add(obj);
            foreach (string[] pair in attributes)
                setAttribute(obj, pair[0], pair.Length > 1 ? pair[1] : "");
            save();
            return newId;
        }

        private string performObjectOperation(XElement obj, string operation)
        {
            if (!KNOWN_OPERATIONS.Contains((operation ?? "").ToLowerInvariant()))
                throw new StandInFault("Operation \"" + operation + "\" is not known");
            setAttribute(obj, "lastoperation", operation.ToLowerInvariant());
            save();
            return "";
        }

        private XElement binaryData(XElement obj, string attribute)
        {
            XElement binary = child(obj, "binary", attribute);
            if (binary == null) return new XElement("BinaryData");
            return new XElement("BinaryData", new XElement(NS + "Content", binary.Value.Trim()),
                new XElement(NS + "FileName", (string)binary.Attribute("filename") ?? ""), new XElement(NS + "MimeType", (string)binary.Attribute("mimetype") ?? ""));
        }

        private void setBinaryData(XElement obj, string attribute, string content, string fileName, string mimeType)
        {
            XElement binary = child(obj, "binary", attribute);
            if (binary == null) obj.Add(binary = new XElement("binary", new XAttribute("name", attribute)));
            binary.SetAttributeValue("filename", fileName ?? "");
            binary.SetAttributeValue("mimetype", mimeType ?? "");
            binary.Value = content ?? "";
        }

        /// <summary>
        /// Rows of measure, scorecard, series, period and value, stored as values of the measure.
        /// All rows are checked first, so a failing call stores nothing.
        /// </summary>
        private void setMeasureValues(string model, string[][] rows)
        {
            foreach (string[] row in rows)
            {
                if (row.Length < 5) throw new StandInFault("A measure value row needs measure, scorecard, series, period and value");
                if (objectOfType(row[0], "measure") == null) throw new StandInFault("Measure \"" + row[0] + "\" was not found in model " + model);
                if (objectOfType(row[3], "period") == null) throw new StandInFault("Period \"" + row[3] + "\" was not found in model " + model);
            }
            foreach (string[] row in rows)
            {
                XElement measure = objectOfType(row[0], "measure");
                string period = (string)objectOfType(row[3], "period").Attribute("id");
                XElement value = measure.Elements("value").FirstOrDefault(v => (string)v.Attribute("scorecard") == row[1] && (string)v.Attribute("series") == row[2] && (string)v.Attribute("period") == period);
                if (value == null)
                    measure.Add(value = new XElement("value", new XAttribute("scorecard", row[1]), new XAttribute("series", row[2]), new XAttribute("period", period)));
                value.Value = row[4];
            }
            save();
        }

        /// <summary>
        /// An object of the type whose id or name is the given text.
        /// </summary>
        private XElement objectOfType(string idOrName, string typeName)
        {
            return objects().FirstOrDefault(o => (string)o.Attribute("typename") == typeName && ((string)o.Attribute("id") == idOrName || (string)o.Attribute("name") == idOrName));
        }

        #endregion

        #region Sessions

        private string authenticate(string logOnName, string password)
        {
            XElement user = objects().FirstOrDefault(o => (string)o.Attribute("typename") == "user" && attributeValue(o, "logonname") == logOnName && attributeValue(o, "password") == password);
            if (user == null || string.IsNullOrEmpty(logOnName)) throw new StandInFault("Authentication failed for user \"" + logOnName + "\"");
            string session = Guid.NewGuid().ToString();
            sessions[session] = user;
            return session;
        }

        /// <summary>
        /// The user of a session this stand-in issued, or of a session id given to a user in the data file.
        /// </summary>
        private XElement sessionUser(string sessionId)
        {
            if (sessionId != null && sessions.ContainsKey(sessionId)) return sessions[sessionId];
            XElement user = objects().FirstOrDefault(o => (string)o.Attribute("typename") == "user" && !string.IsNullOrEmpty(sessionId) && attributeValue(o, "session") == sessionId);
            if (user == null) throw new StandInFault("Session \"" + sessionId + "\" is not valid");
            return user;
        }

        #endregion

        #region Queries

        /// <summary>
        /// Query: [id,id,...] then relation steps: .subobjects (objects whose parent it is),
        /// .currentuser (after [UM]) or the name of an attribute that holds related ids. Options that
        /// are a whole number limit the number of objects returned.
        /// </summary>
        private XElement queryObjects(XElement user, string query, string criteria, string sortBy, string attributes, string options)
        {
            query = (query ?? "").Trim();
            int close = query.IndexOf(']');
            if (!query.StartsWith("[") || close < 0) throw new StandInFault("Query \"" + query + "\" must start with [ids]");
            List<string> start = idList(query.Substring(1, close - 1));
            List<string> steps = query.Substring(close + 1).Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToList();
            List<XElement> current;
            if (steps.Count > 0 && steps[0].ToLowerInvariant() == "currentuser")
            {
                current = new List<XElement> { user };
                steps.RemoveAt(0);
            }
            else
                current = start.Select(findOrNull).Where(o => o != null).ToList();
            foreach (string step in steps)
                current = current.SelectMany(o => related(o, step)).Distinct().ToList();

            if (!string.IsNullOrWhiteSpace(criteria))
            {
                Criteria condition = new Criteria(criteria);
                current = current.Where(o => condition.Matches(name => attributeValue(o, name))).ToList();
            }
            if (!string.IsNullOrWhiteSpace(sortBy))
                current = current.OrderBy(o => attributeValue(o, sortBy.Trim()), StringComparer.Ordinal).ToList();
            int total = current.Count, limit;
            if (int.TryParse((options ?? "").Trim(), out limit) && limit >= 0)
                current = current.Take(limit).ToList();

            List<string> attributeList = splitTopLevel(attributes ?? "");
            XElement children = new XElement(NS + "ChildElements");
            foreach (XElement obj in current)
            {
                XElement values = new XElement(NS + "ChildElements");
                foreach (string attribute in attributeList)
                    values.Add(valueElement(obj, attribute));
                children.Add(new XElement(NS + "GenericElement", new XAttribute(I + "type", "ResultObject"), values, new XElement(NS + "Id", (string)obj.Attribute("id"))));
            }
            return new XElement("ResultSet", children, new XElement(NS + "FirstIndex", 0), new XElement(NS + "MaxCount", current.Count),
                new XElement(NS + "TotalResults", total), new XElement(NS + "TotalResultsReturned", current.Count));
        }

        private IEnumerable<XElement> related(XElement obj, string relation)
        {
            if (relation.ToLowerInvariant() == "subobjects")
                return objects().Where(o => idList((string)o.Attribute("parent")).Contains((string)obj.Attribute("id"), StringComparer.OrdinalIgnoreCase));
            return idList(attributeValue(obj, relation)).Select(findOrNull).Where(o => o != null);
        }

        /// <summary>
        /// One queried attribute: a(as="alias"), related(relation="R", as="alias"),
        /// values(series="S") or a plain attribute name. Null, which XElement.Add skips, for an
        /// attribute that the object does not hold.
        /// </summary>
        private XElement valueElement(XElement obj, string attribute)
        {
            Dictionary<string, string> arguments = new Dictionary<string, string>();
            string name = attribute.Trim();
            int open = name.IndexOf('(');
            if (open > 0 && name.EndsWith(")"))
            {
                foreach (string argument in splitTopLevel(name.Substring(open + 1, name.Length - open - 2)))
                {
                    int equals = argument.IndexOf('=');
                    if (equals > 0) arguments[argument.Substring(0, equals).Trim().ToLowerInvariant()] = argument.Substring(equals + 1).Trim().Trim('"');
                }
                name = name.Substring(0, open).Trim();
            }
            string label = arguments.ContainsKey("as") ? arguments["as"] : attribute.Trim();
            XElement element = new XElement(NS + "GenericElement", new XAttribute(I + "type", "ValueElement"));
            string value;
            if (name.ToLowerInvariant() == "related")
                value = string.Join(",", related(obj, arguments.ContainsKey("relation") ? arguments["relation"] : "").Select(o => (string)o.Attribute("id")));
            else if (name.ToLowerInvariant() == "values")
            {
                string series = arguments.ContainsKey("series") ? arguments["series"] : "";
                XElement values = new XElement("series", new XAttribute("id", series), obj.Elements("value").Where(v => (string)v.Attribute("series") == series)
                    .Select(v => new XElement("value", new XAttribute("periodid", (string)v.Attribute("period")), new XAttribute("value", v.Value), new XAttribute("scorecard", (string)v.Attribute("scorecard")))));
                // Only a measure has values; another object answers an empty structure.
                element.Add(new XElement(NS + "ChildElements", (string)obj.Attribute("typename") == "measure" ? structure(values) : null));
                value = "";
            }
            else
            {
                XElement stored = child(obj, "attribute", name);
                // An attribute that the object does not hold is sent with no value.
                if (stored == null && !FIELDS.Contains(name.ToLowerInvariant()))
                    return null;
                value = attributeValue(obj, attribute.Trim());
                if (stored != null && stored.HasElements)
                {
                    element.Add(new XElement(NS + "ChildElements", stored.Elements().Select(structure)));
                    value = "";
                }
            }
            element.Add(new XElement(NS + "Name", label), new XElement(NS + "Value", value));
            return element;
        }

        /// <summary>
        /// A structured value: an XML element of the data file as an Element named like it, with its
        /// XML attributes as Attributes and its child elements as ChildElements.
        /// </summary>
        private XElement structure(XElement source)
        {
            return new XElement(NS + "GenericElement", new XAttribute(I + "type", "Element"),
                new XElement(NS + "ChildElements", source.Elements().Select(structure)),
                new XElement(NS + "Attributes", source.Attributes().Select(a => new XElement(NS + "ValueElement", new XElement(NS + "Name", a.Name.LocalName), new XElement(NS + "Value", a.Value)))),
                new XElement(NS + "Name", source.Name.LocalName));
        }

        /// <summary>
        /// Splits at commas that are outside parentheses and quotes.
        /// </summary>
        private static List<string> splitTopLevel(string text)
        {
            List<string> parts = new List<string>();
            int depth = 0, start = 0;
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '"') quoted = !quoted;
                else if (!quoted && c == '(') depth++;
                else if (!quoted && c == ')') depth--;
                else if (!quoted && depth == 0 && c == ',')
                {
                    parts.Add(text.Substring(start, i - start));
                    start = i + 1;
                }
            }
            parts.Add(text.Substring(start));
            return parts.Select(p => p.Trim()).Where(p => p != "").ToList();
        }

        #endregion
    }

    /// <summary>
    /// Query criteria: attr="v", attr&lt;&gt;"v", AND, OR, NOT, parentheses, find("text", attr)
    /// (the text is found in the value) and lower(x).
    /// </summary>
    public class Criteria
    {
        private readonly List<string> tokens = new List<string>();
        private int position;
        private Func<string, string> attribute;

        public Criteria(string criteria)
        {
            int i = 0;
            while (i < criteria.Length)
            {
                char c = criteria[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '"')
                {
                    // A string token keeps its opening quote; \" and \\ are escapes inside it.
                    StringBuilder text = new StringBuilder("\"");
                    for (i++; i < criteria.Length && criteria[i] != '"'; i++)
                        text.Append(criteria[i] == '\\' && i + 1 < criteria.Length ? criteria[++i] : criteria[i]);
                    if (i >= criteria.Length) throw new StandInFault("Unterminated string in criteria \"" + criteria + "\"");
                    tokens.Add(text.ToString());
                    i++;
                }
                else if ("(),".IndexOf(c) >= 0) { tokens.Add(c.ToString()); i++; }
                else if ("=<>!".IndexOf(c) >= 0)
                {
                    int start = i;
                    while (i < criteria.Length && "=<>!".IndexOf(criteria[i]) >= 0) i++;
                    tokens.Add(criteria.Substring(start, i - start));
                }
                else
                {
                    int start = i;
                    while (i < criteria.Length && !char.IsWhiteSpace(criteria[i]) && "()=<>!,\"".IndexOf(criteria[i]) < 0) i++;
                    tokens.Add(criteria.Substring(start, i - start));
                }
            }
        }

        public bool Matches(Func<string, string> attribute)
        {
            this.attribute = attribute;
            position = 0;
            bool result = or();
            if (position < tokens.Count) throw new StandInFault("Unexpected \"" + tokens[position] + "\" in criteria");
            return result;
        }

        private string peek()
        {
            return position < tokens.Count ? tokens[position] : null;
        }

        private bool accept(string token)
        {
            if (peek() != null && string.Equals(peek(), token, StringComparison.OrdinalIgnoreCase)) { position++; return true; }
            return false;
        }

        private void expect(string token)
        {
            if (!accept(token)) throw new StandInFault("\"" + token + "\" expected in criteria");
        }

        private bool or()
        {
            bool result = and();
            while (accept("OR")) result = and() | result;
            return result;
        }

        private bool and()
        {
            bool result = not();
            while (accept("AND")) result = not() & result;
            return result;
        }

        private bool not()
        {
            if (accept("NOT")) return !not();
            if (accept("("))
            {
                bool inner = or();
                expect(")");
                return inner;
            }
            if (accept("find"))
            {
                expect("(");
                string text = operand();
                expect(",");
                string value = operand();
                expect(")");
                return value.Contains(text);
            }
            string left = operand();
            string op = peek();
            position++;
            string right = operand();
            switch (op)
            {
                case "=": return left == right;
                case "<>": case "!=": return left != right;
                default: throw new StandInFault("Operator \"" + op + "\" is not supported in criteria");
            }
        }

        private string operand()
        {
            string token = peek();
            if (token == null) throw new StandInFault("Criteria ended too early");
            position++;
            if (token.StartsWith("\"")) return token.Substring(1);
            if (string.Equals(token, "lower", StringComparison.OrdinalIgnoreCase) && accept("("))
            {
                string inner = operand();
                expect(")");
                return inner.ToLowerInvariant();
            }
            return attribute(token);
        }
    }
}
