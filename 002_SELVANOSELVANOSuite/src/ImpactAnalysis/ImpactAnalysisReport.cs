/*
 * Builds an impact-analysis table by querying a web-services client for each level of one or more
 * configured connection paths and linking the objects found, from leftmost to rightmost. runReport
 * fixes the order of work. processPath runs every level of every path, and each level's query
 * yields a left-id to right-id to column-key map that is folded into that path's entry in
 * pathData. combinePaths then merges all paths, and constructResultTable turns the merged map into
 * header rows and data rows. Path 0's nodes define the columns, labels and attribute lists, and
 * nodes of other paths reach them through matchingLevel. Intermediate maps live in instance
 * fields, and the finished table is cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELVANO.SELVANOSuite.SELVANOWebServices;
using SELVANO.SELVANOSuite.SELVANOWebServicesExtensions;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System.Globalization;
using System.Net;
using System.Text;
using System.Xml.Serialization;

namespace SELVANO.SELVANOSuite.ImpactAnalysis {
    public class ImpactAnalysisReport {
        private IContextManager context;
        private ImpactAnalysisConfiguration configuration;
        /// <summary>
        /// Merged result of all paths after combinePaths. It is keyed by leftmost object id, then
        /// rightmost object id, then a column key such as "level2_name" or "level1_leftRelation",
        /// and holds the values gathered for that cell. It is the first path's map itself, extended
        /// in place.
        /// </summary>
        private Dictionary<string, Dictionary<string, Dictionary<string, List<string>>>> combinedData;
        /// <summary>
        /// One map per path, with the same three-level shape as combinedData. It is added when
        /// level 0 of that path runs and is reshaped by each later level. processLevel looks it up
        /// by path index, so paths have to be processed in increasing order starting from 0.
        /// </summary>
        private List<Dictionary<string, Dictionary<string, Dictionary<string, List<string>>>>> pathData = new List<Dictionary<string, Dictionary<string, Dictionary<string, List<string>>>>>();
        /// <summary>
        /// Per path, the attribute values of objects found at that path's first level. The map goes
        /// from instance id to attribute name (stripped of ( ) " =) to one string. combinePaths
        /// flattens it into combinedLeftAttributes.
        /// </summary>
        private Dictionary<int, Dictionary<string, Dictionary<string, string>>> pathLeftAttributes = new Dictionary<int, Dictionary<string, Dictionary<string, string>>>();
        private Dictionary<string, Dictionary<string, string>> combinedLeftAttributes = new Dictionary<string, Dictionary<string, string>>();
        /// <summary>
        /// Same shape as pathLeftAttributes, but for objects found at a path's last level; these
        /// values feed the right-hand columns through combinedRightAttributes.
        /// </summary>
        private Dictionary<int, Dictionary<string, Dictionary<string, string>>> pathRightAttributes = new Dictionary<int, Dictionary<string, Dictionary<string, string>>>();
        private Dictionary<string, Dictionary<string, string>> combinedRightAttributes = new Dictionary<string, Dictionary<string, string>>();
        // rowcombiningattribute data
        private Dictionary<string, string> rowCombiningAttributeData = new Dictionary<string, string>();
        /// <summary>
        /// Value substitutions from configuration.mappings, keyed by the from text. The constructor
        /// builds it once, and mapValue consults it only when configuration.mappings is not null.
        /// </summary>
        private Dictionary<string, string> mappings = new Dictionary<string, string>();
        /// <summary>
        /// Output cache: once runReport has set it, later runReport calls return it without
        /// querying again.
        /// </summary>
        private ResultDataTable resultsTable = null;
        /// <summary>
        /// These characters are stripped from attribute expressions to form the alias names used in
        /// queries and the lookup keys used when building cells, so one expression always yields
        /// one key.
        /// </summary>
        public static readonly String[] NON_VALID_NAME_CHARACTERS = new String[] { "(", ")", "\"", "=" }; // (, ), ", =
        public const string DEFAULT_SEPARATOR = ", ";
        /// <summary>
        /// Splits a chained attribute such as "a#b#name": every part but the last is a relation
        /// followed in turn, and the last part is the attribute read from the objects reached.
        /// </summary>
        public const char CHAINED_ATTRIBUTE_SEPARATOR = '#'; 
        /// <summary>
        /// Data type that getColumnDatatype returns when a column has no format entry; formatValue
        /// passes such values through unchanged.
        /// </summary>
        public const string DEFAULT_COLUMN_DATATYPE = "string";

        /// <summary>
        /// Fills the mappings lookup from the configuration; Dictionary.Add throws
        /// ArgumentException if two mappings share the same from value. A null configuration is
        /// rejected, while context is stored unchecked and first used when a query runs.
        /// </summary>
        public ImpactAnalysisReport(ImpactAnalysisConfiguration configuration, IContextManager context) {
            if (configuration == null) throw new Exception("Configuration is null.");
            this.configuration = configuration;
            this.context = context;
            if (this.configuration.mappings != null) {
                foreach (Mapping mapping in this.configuration.mappings) {
                    mappings.Add(mapping.from, mapping.to);
                }
            }
        }
        /// <summary>
        /// Returns an error message, or an empty string when the check passes. Only the connections
        /// array is checked, and runReport indexes connections without a null check of its own.
        /// </summary>
        public string validateReportConfiguration() {
            if (configuration.connections == null) return "\"Connections\" is null.";
            return "";
        }

        /// <summary>
        /// The cache check comes first because the per-path maps are filled with Dictionary.Add,
        /// which throws for a path index already present if processing ran twice. All paths must be
        /// processed before combinePaths consumes pathData, and the table is built only from the
        /// combined maps.
        /// </summary>
        public ResultDataTable runReport() {
            
            if (resultsTable != null) return resultsTable;
            for (int path = 0; path < configuration.connections.Length; path++) {
                processPath(path);
            }

            combinePaths();

            // construct resultTable here from the combinedData
            constructResultTable();

            sortResults();
            return resultsTable;
        }

        private void sortResults() {
        }

        /// <summary>
        /// Folds every other path into the first path's map. A leftmost id not yet present is taken
        /// over whole, and a right id not yet under that left id is taken over whole. Where a right
        /// id exists in both, the value lists of matching column keys are appended and new column
        /// keys are added. Example: path 0 holds A to X with {level1_name:[p]}, and path 1 holds A
        /// to X with {level1_name:[q]} plus A to Y; the result is A to X with {level1_name:[p,q]},
        /// plus A to Y.
        /// </summary>
        private void combinePaths() {
            if (pathData.Count == 0) return;
            combinedData = pathData[0];
            // combinedData is the same object as the first path's map, so removing it from the
            // list leaves only the paths still to be folded in.
            pathData.RemoveAt(0);

            foreach (var path in pathData) {
                foreach (string leftLevelKey in path.Keys) {
                    if (!combinedData.ContainsKey(leftLevelKey)) {
                        combinedData.Add(leftLevelKey, path[leftLevelKey]);
                        continue;
                    }

                    foreach (string middleLevelKey in path[leftLevelKey].Keys) {
                        if (!combinedData[leftLevelKey].ContainsKey(middleLevelKey)) {
                            combinedData[leftLevelKey].Add(middleLevelKey, path[leftLevelKey][middleLevelKey]);
                            continue;
                        }

                        foreach (string rightLevelKey in path[leftLevelKey][middleLevelKey].Keys) {
                            if (combinedData[leftLevelKey][middleLevelKey].ContainsKey(rightLevelKey)) {
                                combinedData[leftLevelKey][middleLevelKey][rightLevelKey].AddRange(path[leftLevelKey][middleLevelKey][rightLevelKey]);
                            } else {
                                combinedData[leftLevelKey][middleLevelKey].Add(rightLevelKey, path[leftLevelKey][middleLevelKey][rightLevelKey]);
                            }
                        }
                    }
                }
            }

            // First-level and last-level attributes are flattened across paths. For an instance id
            // found in several paths, the entry visited last replaces the earlier ones whole; its
            // attributes are not merged.
            foreach (int path in pathLeftAttributes.Keys) {
                foreach (string middleLevelId in pathLeftAttributes[path].Keys) {
                    combinedLeftAttributes[middleLevelId] = pathLeftAttributes[path][middleLevelId];
                }
            }
            foreach (int path in pathRightAttributes.Keys) {
                foreach (string middleLevelId in pathRightAttributes[path].Keys) {
                    combinedRightAttributes[middleLevelId] = pathRightAttributes[path][middleLevelId];
                }
            }
        }

        /// <summary>
        /// The per-path attribute maps are created before any level runs because processLevel
        /// writes into them at level 0 and at the last level. Levels run in increasing physical
        /// order, since every level after 0 extends the map that level 0 appended to pathData.
        /// </summary>
        private void processPath(int path) {
            pathLeftAttributes.Add(path, new Dictionary<string, Dictionary<string, string>>());
            pathRightAttributes.Add(path, new Dictionary<string, Dictionary<string, string>>());

            for (int physicalLevel = 0; physicalLevel < configuration.connections[path].Length; physicalLevel++) {
                processLevel(path, physicalLevel);
            }
        }

        /// <summary>
        /// Runs one query for a node and turns its rows into a map from left id to right id to
        /// column key. Objects are linked through relation values returned under left_ and right_
        /// aliases. A node with no previous relations uses the object itself as its left end, and
        /// one with no next relations uses it as its right end. Level 0 starts the path's map, and
        /// each later level replaces every current right end with the right ids this level links it
        /// to, carrying both sets of attributes along.
        /// </summary>
        private void processLevel(int path, int physicalLevel) {
            int logicalLevel;
            // matchingLevel is one-based, and 0 means the node sits at the same index as in path
            // 0. The logical level is the path 0 index whose columns this node fills. Example: a
            // node at physical level 1 with matchingLevel 3 uses logical level 2, so its values go
            // to keys starting "level2_".
            if (configuration.connections[path][physicalLevel].matchingLevel == 0) {
                logicalLevel = physicalLevel;
            } else {
                logicalLevel = configuration.connections[path][physicalLevel].matchingLevel - 1;
            }
            // Path 0's node for this level; a logical level beyond path 0's length falls back to
            // path 0's last node, as in getQueryAttributes.
            ImpactAnalysisNode pathZeroNode = configuration.connections[0][Math.Min(logicalLevel, configuration.connections[0].Length - 1)];

            List<string> attributes = getQueryAttributes(path, physicalLevel, logicalLevel);
            string instancesParam = "";
            if (configuration.connections[path][physicalLevel].instance) {
                instancesParam = ".instances"; //operations are not allowed inside chained relations, so this need to be done outside chained relation query.
            }

            string filter = getFilter(path, physicalLevel);
            string query;
            // A non-empty customQuery replaces the generated query entirely, so the instances
            // suffix is not used; the filter and the requested attributes are still passed.
            if (configuration.connections[path][physicalLevel].customQuery != null && configuration.connections[path][physicalLevel].customQuery != "") {
                query = configuration.connections[path][physicalLevel].customQuery;
            } else {
                query = configuration.modelsQuery + ".subobjects" + instancesParam;
            }
            Dictionary<string, Dictionary<string, Dictionary<string, List<string>>>> result = new Dictionary<string, Dictionary<string, Dictionary<string, List<string>>>>();
            // Relation names per link, recorded only when the node shows relations as columns.
            // Left links are keyed "leftId|instanceId" and right links "instanceId|rightId", and
            // each value lists the relation names that produced that link.
            Dictionary<string, List<string>> leftRelationAttributes = new Dictionary<string, List<string>>();
            Dictionary<string, List<string>> rightRelationAttributes = new Dictionary<string, List<string>>();
            ResultSet resultSet = context.getWebServicesClient().queryObjects(
                query,
                filter,
                "",
                String.Join(",", attributes),
                "");
            
            // Each child of the result set is one object, and its children are the requested
            // values, named by the aliases built in getQueryAttributes. A null ChildElements array
            // is treated as having no rows or no values.
            for (int i = 0; resultSet.ChildElements != null && i < resultSet.ChildElements.Length; i++) {
                string instanceId = ((SELVANOWebServices.ResultObject)(resultSet.ChildElements[i])).Id;
                List<string> currentLefts = new List<string>();
                List<string> allRights = new List<string>();
                Dictionary<string, List<string>> currentAttributes = new Dictionary<string, List<string>>();
                for (int j = 0; resultSet.ChildElements[i].ChildElements != null && j < resultSet.ChildElements[i].ChildElements.Length; j++) {
                    string name = ((SELVANOWebServices.ValueElement)(resultSet.ChildElements[i].ChildElements[j])).Name;
                    string value = ((SELVANOWebServices.ValueElement)(resultSet.ChildElements[i].ChildElements[j])).Value;
                    // A relation value lists related ids separated by commas, and an empty value
                    // contributes no link. Example: left_owns with value "A,B" on object M adds A
                    // and B as lefts. When relation columns are on, it also records "owns" under
                    // the keys "A|M" and "B|M".
                    if (name.StartsWith("left_") && value != ""){
                        var currents = value.Split(new [] {","}, StringSplitOptions.None).ToList();
                        currentLefts = currentLefts.Concat(currents).ToList();
                        if (configuration.connections[path][physicalLevel].connectionToPreviousAsAttribute || configuration.connections[path][physicalLevel].connectionToNextAsAttribute) {
                            for (var k = 0; k < currents.Count; k++) {
                                var key = currents[k] + "|" + instanceId;
                                if (!leftRelationAttributes.ContainsKey(key)) {
                                    leftRelationAttributes.Add(key, new List<string>());
                                }
                                leftRelationAttributes[key].Add(name.Substring(5));
                            }
                        }
                    } else if (name.StartsWith("right_") && value != "") {
                        // Right links mirror left links, with the keys reversed so that the
                        // current object comes first, as in "M|Z".
                        var currents = value.Split(new[] { "," }, StringSplitOptions.None).ToList();
                        allRights = allRights.Concat(currents).ToList();
                        if (configuration.connections[path][physicalLevel].connectionToPreviousAsAttribute || configuration.connections[path][physicalLevel].connectionToNextAsAttribute) {
                            for (var k = 0; k < currents.Count; k++) {
                                var key = instanceId + "|" + currents[k];
                                if (!rightRelationAttributes.ContainsKey(key)) {
                                    rightRelationAttributes.Add(key, new List<string>());
                                }
                                rightRelationAttributes[key].Add(name.Substring(6));
                            }
                        }

                    } else if (name.StartsWith("attribute_") && physicalLevel != 0 && physicalLevel != configuration.connections[path].Length - 1) {
                        string attributeName = "level" + logicalLevel + "_" + name.Substring(10);
                        if (!currentAttributes.ContainsKey(attributeName)) currentAttributes.Add(attributeName, new List<string>());
                        currentAttributes[attributeName].Add(value);
                    } else if (name == "rowcombiningattribute"){
                        // Only the first value seen for an instance id is kept, even if the id
                        // shows up again at another level or in another path.
                        if (!rowCombiningAttributeData.ContainsKey(instanceId)) rowCombiningAttributeData.Add(instanceId, ((SELVANOWebServices.ValueElement)(resultSet.ChildElements[i].ChildElements[j])).Value);
                    }
                }
                // Chained attributes are not part of the query, so each one is resolved here with
                // extra queries for every object. Example: "owner#name" follows relation owner
                // from this object and reads name from each object reached.
                foreach (string attribute in (pathZeroNode.attributes == null) ? new string[0] : pathZeroNode.attributes) {
                    if (attribute.IndexOf(CHAINED_ATTRIBUTE_SEPARATOR) > -1) {
                        // Node attribute
                        var attributeValue = getChainedAttributeValue(instanceId, attribute.Substring(0, attribute.LastIndexOf(CHAINED_ATTRIBUTE_SEPARATOR)).Split(CHAINED_ATTRIBUTE_SEPARATOR), attribute.Substring(attribute.LastIndexOf(CHAINED_ATTRIBUTE_SEPARATOR) + 1));
                        // At the end levels, a chained attribute's values are joined into one
                        // string, using the separator entry indexed by the logical level, and
                        // stored under the stripped expression.
                        if (physicalLevel == 0) {
                            if (!pathLeftAttributes[path].ContainsKey(instanceId)) pathLeftAttributes[path].Add(instanceId, new Dictionary<string, string>());
                            pathLeftAttributes[path][instanceId].Add(removeNonValidNameCharacters(attribute), String.Join(getSeparator(logicalLevel), attributeValue.ToArray()));
                        } else if (configuration.connections[path].Length - 1 == physicalLevel) {
                            if (!pathRightAttributes[path].ContainsKey(instanceId)) pathRightAttributes[path].Add(instanceId, new Dictionary<string, string>());
                            pathRightAttributes[path][instanceId].Add(removeNonValidNameCharacters(attribute), String.Join(getSeparator(logicalLevel), attributeValue.ToArray()));
                        } else {
                            // Middle levels keep chained values as a list under the same
                            // "level{n}_" key scheme as plain attributes, so they land in the
                            // columns listed by getConnectionAttributes.
                            string attributeName = "level" + logicalLevel + "_" + removeNonValidNameCharacters(attribute);
                            if (!currentAttributes.ContainsKey(attributeName)) currentAttributes.Add(attributeName, new List<string>());
                            currentAttributes[attributeName].AddRange(attributeValue);
                        }
                    }
                }

                // includeRelationToSelf makes the object one of its own left ends and one of its
                // own right ends, in addition to its relation links.
                if (configuration.connections[path][physicalLevel].includeRelationToSelf) {
                    currentLefts.Add(instanceId);
                    allRights.Add(instanceId);
                }
                // Without previous relations the object itself is the left end, which is how level
                // 0 normally keys its rows by its own ids; without next relations the object is
                // the right end.
                if (configuration.connections[path][physicalLevel].connectionToPrevious == null || configuration.connections[path][physicalLevel].connectionToPrevious.Length == 0) {
                    currentLefts.Add(instanceId);
                }
                if (configuration.connections[path][physicalLevel].connectionToNext == null || configuration.connections[path][physicalLevel].connectionToNext.Length == 0) {
                    allRights.Add(instanceId);
                }

                // Every left id is paired with every right id of this object, and each pair
                // receives all of the object's middle-level values. Example: lefts A and B with
                // rights X and Y give the pairs A to X, A to Y, B to X and B to Y, each with the
                // same value lists appended.
                foreach (string left in currentLefts) {
                    if (!result.ContainsKey(left)) result.Add(left, new Dictionary<string, Dictionary<string, List<string>>>());
                    foreach (string right in allRights) {
                        if (!result[left].ContainsKey(right)) result[left].Add(right, new Dictionary<string, List<string>>());
                        foreach (string attributeKey in currentAttributes.Keys) {
                            if (!result[left][right].ContainsKey(attributeKey)) result[left][right].Add(attributeKey, new List<string>());
                            result[left][right][attributeKey].AddRange(currentAttributes[attributeKey]);
                        }
                    }
                }

                // process left attributes for left-most or right most nodes. Middlelevel attributes are processed above.
                if (physicalLevel == 0) {
                    // Plain attribute values of first-level objects are stored under the alias
                    // minus "attribute_", which is the stripped expression that
                    // constructResultTable looks up. The indexer overwrites a value already stored
                    // for that object under the same name.
                    if (!pathLeftAttributes[path].ContainsKey(instanceId)) pathLeftAttributes[path].Add(instanceId, new Dictionary<string, string>());

                    for (int j = 0; resultSet.ChildElements[i].ChildElements != null && j < resultSet.ChildElements[i].ChildElements.Length; j++) {
                        var elementName = ((SELVANOWebServices.ValueElement)(resultSet.ChildElements[i].ChildElements[j])).Name;
                        if (elementName.StartsWith("attribute_")) {
                            pathLeftAttributes[path][instanceId][elementName.Substring(10)] = ((SELVANOWebServices.ValueElement)(resultSet.ChildElements[i].ChildElements[j])).Value;
                        }
                    }
                } else if (configuration.connections[path].Length - 1 == physicalLevel) {
                    // Same handling for objects at the path's last level, which supply the
                    // right-hand columns.
                    if (!pathRightAttributes[path].ContainsKey(instanceId)) pathRightAttributes[path].Add(instanceId, new Dictionary<string, string>());

                    for (int j = 0; resultSet.ChildElements[i].ChildElements != null && j < resultSet.ChildElements[i].ChildElements.Length; j++) {
                        var elementName = ((SELVANOWebServices.ValueElement)(resultSet.ChildElements[i].ChildElements[j])).Name;
                        if (elementName.StartsWith("attribute_")) {
                            pathRightAttributes[path][instanceId][elementName.Substring(10)] = ((SELVANOWebServices.ValueElement)(resultSet.ChildElements[i].ChildElements[j])).Value;
                        }
                    }
                }
            }

            // When the node has relations on both sides, a left link "L|M" and a right link "M|R"
            // through the same object M are paired, and the pair L to R gets both relation names.
            // Example: "A|M" from owns and "M|Z" from uses put owns under level{n}_leftRelation
            // and uses under level{n}_rightRelation of result[A][Z].
            if (configuration.connections[path][physicalLevel].connectionToPrevious != null && configuration.connections[path][physicalLevel].connectionToPrevious.Length > 0 &&
                configuration.connections[path][physicalLevel].connectionToNext != null && configuration.connections[path][physicalLevel].connectionToNext.Length > 0) {
                foreach (var middleLevel in leftRelationAttributes.Keys) {
                    var split = middleLevel.IndexOf("|");
                    var leftLevel = middleLevel.Substring(0, split);
                    var leftMiddleLevel = middleLevel.Substring(split + 1);
                    foreach (var middleRight in rightRelationAttributes.Keys) {
                        var middleRightSplit = middleRight.IndexOf("|");
                        var middleRightSplitLeft = middleRight.Substring(0, middleRightSplit);
                        if (leftMiddleLevel == middleRightSplitLeft) {
                            // result[leftLevel] exists because the same left id was added in the
                            // loop above. Only the right id of this right link gets the names.
                            foreach (var rightMiddleLevel in result[leftLevel].Keys) {
                                if (rightMiddleLevel != middleRight.Substring(middleRightSplit + 1)) continue;
                                if (!result[leftLevel][rightMiddleLevel].ContainsKey("level" + logicalLevel + "_leftRelation")) {
                                    result[leftLevel][rightMiddleLevel].Add("level" + logicalLevel + "_leftRelation", new List<string>());
                                }
                                result[leftLevel][rightMiddleLevel]["level" + logicalLevel + "_leftRelation"].AddRange(leftRelationAttributes[middleLevel]);
                                if (!result[leftLevel][rightMiddleLevel].ContainsKey("level" + logicalLevel + "_rightRelation")) {
                                    result[leftLevel][rightMiddleLevel].Add("level" + logicalLevel + "_rightRelation", new List<string>());
                                }
                                result[leftLevel][rightMiddleLevel]["level" + logicalLevel + "_rightRelation"].AddRange(rightRelationAttributes[middleRight]);
                            }
                        }
                    }
                }
            } else {
                // With relations on one side only, the object itself is the other end, so a left
                // link "L|inst" names a pair already added above. The scan over result[leftLevel]
                // attaches the names only if that pair exists.
                foreach (var middleLevel in leftRelationAttributes.Keys) {
                    var split = middleLevel.IndexOf("|");
                    var leftLevel = middleLevel.Substring(0, split);
                    var rightMiddleLevel = middleLevel.Substring(split + 1);
                    foreach (var rightLevel in result[leftLevel].Keys) {
                        if (rightLevel == rightMiddleLevel) {
                            if (!result[leftLevel][rightMiddleLevel].ContainsKey("level" + logicalLevel + "_leftRelation")) {
                                result[leftLevel][rightMiddleLevel].Add("level" + logicalLevel + "_leftRelation", new List<string>());
                            }
                            result[leftLevel][rightMiddleLevel]["level" + logicalLevel + "_leftRelation"].AddRange(leftRelationAttributes[middleLevel]);
                        }
                    }
                }
                // Right links are keyed "inst|R". They occur here only when the node has no
                // previous relations, and then the object is its own left end, so result[inst] was
                // created in the row loop.
                foreach (var middleLevel in rightRelationAttributes.Keys) {
                    var split = middleLevel.IndexOf("|");
                    var leftLevel = middleLevel.Substring(0, split);
                    var rightMiddleLevel = middleLevel.Substring(split + 1);
                    foreach (var rightLevel in result[leftLevel].Keys) {
                        if (rightLevel == rightMiddleLevel) {
                            if (!result[leftLevel][rightMiddleLevel].ContainsKey("level" + logicalLevel + "_rightRelation")) {
                                result[leftLevel][rightMiddleLevel].Add("level" + logicalLevel + "_rightRelation", new List<string>());
                            }
                            result[leftLevel][rightMiddleLevel]["level" + logicalLevel + "_rightRelation"].AddRange(rightRelationAttributes[middleLevel]);
                        }
                    }
                }
            }
            // Store the results
            if (physicalLevel == 0) {
                // Level 0's map becomes this path's entry, and its keys stay the leftmost ids for
                // the rest of the path.
                pathData.Add(result);
            } else {
                // add this level to all previously added paths gotten object keys and cross join them
                for (int i = 0; i < pathData[path].Keys.Count; i++) {
                    string leftMostKey = pathData[path].Keys.ElementAt(i);
                    Dictionary<string, Dictionary<string, List<string>>> newLeftMostObject = new Dictionary<string, Dictionary<string, List<string>>>();
                    for (int j = 0; j < pathData[path][leftMostKey].Keys.Count; j++) {
                        var middleLevel = pathData[path][leftMostKey].Keys.ElementAt(j);
                            if (result.ContainsKey(middleLevel)) {
                                foreach (string newMiddleKey in result[middleLevel].Keys) {
                                    if (!newLeftMostObject.ContainsKey(newMiddleKey)) newLeftMostObject.Add(newMiddleKey, new Dictionary<string, List<string>>());
                                    foreach (string attributeKey in pathData[path][leftMostKey][middleLevel].Keys) {
                                        if (!newLeftMostObject[newMiddleKey].ContainsKey(attributeKey)) newLeftMostObject[newMiddleKey].Add(attributeKey, new List<string>());
                                        foreach (string middleValue in pathData[path][leftMostKey][middleLevel][attributeKey]) {
                                            newLeftMostObject[newMiddleKey][attributeKey].Add(middleValue);
                                        }
                                    }
                                    foreach (string attributeKey in result[middleLevel][newMiddleKey].Keys) {
                                        if (!newLeftMostObject[newMiddleKey].ContainsKey(attributeKey)) newLeftMostObject[newMiddleKey].Add(attributeKey, new List<string>());
                                        foreach (string middleValue in result[middleLevel][newMiddleKey][attributeKey]) {
                                            newLeftMostObject[newMiddleKey][attributeKey].Add(middleValue);
                                        }
                                    }
                                }
                            } else {
                                // An end with no match at this level is dropped, unless path 0's
                                // node for this logical level sets preserveNonMatching. In that
                                // case only the first unmatched end's values are kept, under the
                                // key "null".
                                if (pathZeroNode.preserveNonMatching) {
                                    if (!newLeftMostObject.ContainsKey("null")) newLeftMostObject.Add("null", pathData[path][leftMostKey][middleLevel]);
                                }
                            }
                        }
                    // update path data with the new attribute collection
                    pathData[path][leftMostKey] = newLeftMostObject;
                }
            }
        }

        /// <summary>
        /// Lays out columns from path 0 only: the first node's attributes, then the connection
        /// columns from getConnectionAttributes, then the last node's attributes when the path has
        /// more than one node. A running column counter indexes configuration.separator and
        /// columnFormats across that whole row. Example: two first-node attributes and one
        /// connection column make the connection column index 2 and the first last-node attribute
        /// index 3.
        /// </summary>
        private void constructResultTable() {
            resultsTable = new ResultDataTable();
            List<string> connectionAttributes = getConnectionAttributes();
            int column = 0;
            var headers = new List<ResultDataTableHeader>();
            string firstLabel = configuration.connections[0][0].nodeLabel;
            string lastLabel = configuration.connections[0][configuration.connections[0].Length - 1].nodeLabel;
            if (firstLabel == null) firstLabel = "";
            if (lastLabel == null) lastLabel = "";
            // An extra label row goes above the column headers only when the first or last node
            // has a nodeLabel. Its cells span the attribute counts of those node groups, with an
            // unlabeled cell spanning the connection columns.
            if (firstLabel != "" || lastLabel != "") {
                var labelHeader = new ResultDataTableHeader();
                headers.Add(labelHeader);
                var cells = new List<ResultDataTableHeaderCell>();
                if (configuration.connections[0][0].attributes != null && configuration.connections[0][0].attributes.Length > 0) {
                    var firstLabelCell = new ResultDataTableHeaderCell();
                    firstLabelCell.label = firstLabel;
                    firstLabelCell.columnSpan = configuration.connections[0][0].attributes.Length;
                    cells.Add(firstLabelCell);
                }
                if (connectionAttributes.Count > 0) {
                    var emptyLabelCell = new ResultDataTableHeaderCell();
                    emptyLabelCell.label = "";
                    emptyLabelCell.columnSpan = connectionAttributes.Count;
                    cells.Add(emptyLabelCell);
                }
                if (configuration.connections[0][configuration.connections[0].Length - 1].attributes != null && configuration.connections[0][configuration.connections[0].Length - 1].attributes.Length > 0) {
                    var lastLabelCell = new ResultDataTableHeaderCell();
                    lastLabelCell.label = lastLabel;
                    lastLabelCell.columnSpan = configuration.connections[0][configuration.connections[0].Length - 1].attributes.Length;
                    cells.Add(lastLabelCell);
                }
                labelHeader.cells = cells.ToArray();
            }

            // The headers follow the same order as the cells built below. Headers and cells line
            // up only when each node's attributeLabels has as many entries as its attributes.
            var header = new ResultDataTableHeader();
            headers.Add(header);
            resultsTable.headers = headers.ToArray();
            var headerCells = new List<ResultDataTableHeaderCell>();
            foreach (string label in configuration.connections[0][0].attributeLabels) {
                var headerCell = new ResultDataTableHeaderCell();
                headerCell.label = label;
                headerCell.columnSpan = 1;
                headerCells.Add(headerCell);
                column++;
            }

            foreach (string label in getConnectionAttributeLabels()) {
                var headerCell = new ResultDataTableHeaderCell();
                headerCell.label = label;
                headerCell.columnSpan = 1;
                headerCells.Add(headerCell);
                column++;
            }
            if(configuration.connections[0].Length > 1) { 
                foreach (string label in configuration.connections[0][configuration.connections[0].Length - 1].attributeLabels) {
                    var headerCell = new ResultDataTableHeaderCell();
                    headerCell.label = label;
                    headerCell.columnSpan = 1;
                    headerCells.Add(headerCell);
                    column++;
                }
            }
            header.cells = headerCells.ToArray();

            List<ResultDataTableRow> rows = new List<ResultDataTableRow>();
            // One row is made for each left-to-right pair in the merged map. The left cells are
            // built once per left id, and the same cell objects are shared by all rows of that id.
            foreach (string leftKey in combinedData.Keys) {
                column = 0;
                List<ResultDataTableCell> leftCells = new List<ResultDataTableCell>();
                foreach (string attribute in configuration.connections[0][0].attributes) {
                    // Values are stored under the attribute name without ( ) " =.
                    var attributeKey = removeNonValidNameCharacters(attribute);
                    var tableCell = new ResultDataTableCell();
                    leftCells.Add(tableCell);
                    string prefix = "";
                    string suffix = "";
                    // Attributes listed in portalLinkAttributes become anchors that call
                    // openPortalUrl with the object id. The id is first escaped by
                    // encodeScriptArgument, as a script string and then for HTML.
                    if(configuration.connections[0][0].portalLinkAttributes != null && configuration.connections[0][0].portalLinkAttributes.Contains(attribute)) {
                        prefix = "<a onclick=\"javascript:openPortalUrl('" + encodeScriptArgument(leftKey) + "', 'Details', '');\" style=\"cursor:pointer;\">";
                        suffix = "</a>";
                    }
                    // The iconurl attribute is shown as an image with its raw value as the source
                    // and skips mapping and formatting. Other values are mapped, formatted by the
                    // column's data type and HTML-encoded, and an absent value gives an empty
                    // cell.
                    if (combinedLeftAttributes.ContainsKey(leftKey) && combinedLeftAttributes[leftKey].ContainsKey(attributeKey) && attribute == "iconurl") {
                        tableCell.rawValue = combinedLeftAttributes[leftKey][attributeKey];
                        tableCell.formattedValue = prefix + "<img src=\"" + WebUtility.HtmlEncode(combinedLeftAttributes[leftKey][attributeKey]) + "\"></img>" + suffix;
                        tableCell.sortValue = combinedLeftAttributes[leftKey][attributeKey];
                    } else if (combinedLeftAttributes.ContainsKey(leftKey) && combinedLeftAttributes[leftKey].ContainsKey(attributeKey)) {
                        tableCell.rawValue = mapValue(combinedLeftAttributes[leftKey][attributeKey]);
                        tableCell.formattedValue = prefix + WebUtility.HtmlEncode(formatValue(mapValue(combinedLeftAttributes[leftKey][attributeKey]), getColumnDatatype(column), getColumnFormatting(column))) + suffix;
                        tableCell.sortValue = mapValue(combinedLeftAttributes[leftKey][attributeKey]);
                        
                    } else {
                        tableCell.rawValue = "";
                        tableCell.formattedValue = "";
                        tableCell.sortValue = "";
                    }
                    column++;
                }
                // tempColumn records where the connection columns start, so numbering restarts
                // there for each row of this left id.
                int tempColumn = column;
                foreach (string rightKey in combinedData[leftKey].Keys) {
                    var row = new ResultDataTableRow();
                    rows.Add(row);
                    // Each row's left and right identifiers come from the row-combining values of
                    // its end objects, and are blank when an object has none.
                    row.leftIdentifier = rowCombiningAttributeData.ContainsKey(leftKey) ? rowCombiningAttributeData[leftKey] : "";
                    row.rightIdentifier = rowCombiningAttributeData.ContainsKey(rightKey) ? rowCombiningAttributeData[rightKey] : "";
                    List<ResultDataTableCell> cells = new List<ResultDataTableCell>();
                    cells.AddRange(leftCells);
                    column = tempColumn;
                    foreach (string attributeKey in connectionAttributes) {
                        var tableCell = new ResultDataTableCell();
                        cells.Add(tableCell);

                        List<string> attributeValues =
                            combinedData[leftKey].ContainsKey(rightKey) && combinedData[leftKey][rightKey].ContainsKey(attributeKey)
                            ? combinedData[leftKey][rightKey][attributeKey]
                            : null;
                        // A multi-valued cell is mapped, sorted with the default string comparer
                        // and joined with the column's separator, and duplicates are kept.
                        // Example: values "b" and "a" with no separator entry give "a, b".
                        if (attributeValues != null) {
                            var values = mapValues(attributeValues);
                            values.Sort();
                            tableCell.rawValue = String.Join(getSeparator(column), values);
                            tableCell.formattedValue = String.Join(getSeparator(column), formatValues(values, getColumnDatatype(column), getColumnFormatting(column)).Select(v => WebUtility.HtmlEncode(v)));
                            tableCell.sortValue = String.Join(getSeparator(column), values);
                        } else {
                            tableCell.rawValue = "";
                            tableCell.formattedValue = "";
                            tableCell.sortValue = "";
                        }
                        column++;
                    }
                    // if more than one node in path, process last node attributes

                    var endAttributes = configuration.connections[0][configuration.connections[0].Length - 1].attributes;
                    if(configuration.connections[0].Length == 1) endAttributes = new string[0];
                    foreach (string attribute in endAttributes) {
                        var attributeKey = removeNonValidNameCharacters(attribute);
                        var tableCell = new ResultDataTableCell();
                        cells.Add(tableCell);
                        string prefix = "";
                        string suffix = "";
                        if (configuration.connections[0][configuration.connections[0].Length - 1].portalLinkAttributes != null && configuration.connections[0][configuration.connections[0].Length - 1].portalLinkAttributes.Contains(attribute)) {
                            prefix = "<a onclick=\"javascript:openPortalUrl('" + encodeScriptArgument(rightKey) + "', 'Details', '');\" style=\"cursor:pointer;\">";
                            suffix = "</a>";
                        }
                        if (combinedRightAttributes.ContainsKey(rightKey) && combinedRightAttributes[rightKey].ContainsKey(attributeKey) && attribute == "iconurl") {
                            tableCell.rawValue = combinedRightAttributes[rightKey][attributeKey];
                            tableCell.formattedValue = prefix + "<img src=\"" + WebUtility.HtmlEncode(combinedRightAttributes[rightKey][attributeKey]) + "\"></img>" + suffix;
                            tableCell.sortValue = combinedRightAttributes[rightKey][attributeKey];
                        } else if (combinedRightAttributes.ContainsKey(rightKey) && combinedRightAttributes[rightKey].ContainsKey(attributeKey)) {
                            tableCell.rawValue = mapValue(combinedRightAttributes[rightKey][attributeKey]);
                            tableCell.formattedValue = prefix + WebUtility.HtmlEncode(formatValue(mapValue(combinedRightAttributes[rightKey][attributeKey]), getColumnDatatype(column), getColumnFormatting(column))) + suffix;
                            tableCell.sortValue = mapValue(combinedRightAttributes[rightKey][attributeKey]);
                        } else {
                            tableCell.rawValue = "";
                            tableCell.formattedValue = "";
                            tableCell.sortValue = "";
                        }
                        column++;
                    }

                    row.cells = cells.ToArray();
                }
            }
            resultsTable.rows = rows.ToArray();
        }

        /// <summary>
        /// Follows a chain of relations one step at a time. Each step queries all current ids at
        /// once and collects every comma-separated id from each object's first returned value, and
        /// those ids become the next step's starting set. After the last relation, endAttribute is
        /// read from the objects reached and the non-empty values are returned. An empty relation
        /// list returns an empty list without querying. Example: id M with relations [owner] and
        /// endAttribute name returns the name of each owner of M.
        /// </summary>
        private ICollection<string> getChainedAttributeValue(string objectId, string[] relationAttributes, string endAttribute) {
            if (relationAttributes == null || relationAttributes.Count() == 0) return new List<string>();
            // HashSets collapse ids reached through more than one object, so each id is queried
            // once per step.
            var currentObjectIds = new HashSet<string>(objectId.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            HashSet<string> relatedObjectIds = null;
            foreach (var relationAttribute in relationAttributes) {
                relatedObjectIds = new HashSet<string>();
                var resultSet = context.getWebServicesClient().queryObjects("[" + String.Join(",", currentObjectIds.ToArray()) + "]", "", "", "related(relation=\"" + relationAttribute + "\")", "");
                for (int i = 0; resultSet != null && resultSet.ChildElements != null && i < resultSet.ChildElements.Length; i++) {
                    if (resultSet.ChildElements[i].ChildElements != null && resultSet.ChildElements[i].ChildElements.Length > 0 && ((SELVANOWebServices.ValueElement)(resultSet.ChildElements[i].ChildElements[0])).Value != "") {
                        var relatedIdString = ((SELVANOWebServices.ValueElement)(resultSet.ChildElements[i].ChildElements[0])).Value;
                        var relatedIds = relatedIdString.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string aRelatedId in relatedIds) {
                            relatedObjectIds.Add(aRelatedId);
                        }
                    }
                }
                currentObjectIds = relatedObjectIds;
            }
            string[] array = new string[relatedObjectIds.Count];
            relatedObjectIds.CopyTo(array);
            var resultSet2 = context.getWebServicesClient().queryObjects("[" + string.Join(",", array) + "]", "", "", endAttribute, "");
            List<string> returnValue = new List<string>();
            for (int i = 0; resultSet2 != null && resultSet2.ChildElements != null && i < resultSet2.ChildElements.Length; i++) {
                if (resultSet2.ChildElements[i].ChildElements != null && resultSet2.ChildElements[i].ChildElements.Length > 0 && ((SELVANOWebServices.ValueElement)(resultSet2.ChildElements[i].ChildElements[0])).Value != "") {
                    var value = ((SELVANOWebServices.ValueElement)(resultSet2.ChildElements[i].ChildElements[0])).Value;
                    if (value != null && value != "") returnValue.Add(value);
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Builds the query's attribute list: one aliased related(...) per previous and next
        /// relation, then the plain attributes of path 0's node at the logical level, then the
        /// row-combining attribute at a path's first and last level. These aliases are the names
        /// that processLevel switches on.
        /// </summary>
        private List<string> getQueryAttributes(int path, int physicalLevel, int logicalLevel) {
            List<string> attributes = new List<string>();
            string[] leftRelations = (configuration.connections[path][physicalLevel].connectionToPrevious == null) ? new string[0] : configuration.connections[path][physicalLevel].connectionToPrevious;
            foreach (var leftRelation in leftRelations) {
                attributes.Add("related(relation=\"" + leftRelation + "\", as=\"left_" + leftRelation + "\")");
            }

            var rightRelations = configuration.connections[path][physicalLevel].connectionToNext;
            for (int i = 0; rightRelations != null && i < rightRelations.Length; i++) {
                attributes.Add("related(relation=\"" + rightRelations[i] + "\", as=\"right_" + rightRelations[i] + "\")");
            }
            // A logical level past path 0's end uses path 0's last node, matching pathZeroNode in
            // processLevel.
            var tempPhysicalLevel = logicalLevel;
            if (!(configuration.connections[0].Length > tempPhysicalLevel)) {
                tempPhysicalLevel = configuration.connections[0].Length - 1;
            }
            foreach (string attribute in (configuration.connections[0][tempPhysicalLevel].attributes == null) ? new string[0] : configuration.connections[0][tempPhysicalLevel].attributes) {
                // Chained attributes are left out here because processLevel resolves them per
                // object. An expression with parentheses gets the alias inserted before its
                // closing parenthesis, and a bare name gets an alias argument list. Example: name
                // becomes name(as="attribute_name"), and prop(key="x") becomes prop(key="x",
                // as="attribute_propkeyx").
                if (attribute.IndexOf(ImpactAnalysisReport.CHAINED_ATTRIBUTE_SEPARATOR) == -1) {
                    var attributeString = "";
                    if (attribute.IndexOf("(") > -1) {
                        attributeString = attribute.Substring(0, attribute.Length - 1) + ", as=\"attribute_" + removeNonValidNameCharacters(attribute) + "\")";
                    } else {
                        attributeString = attribute + "(as=\"attribute_" + removeNonValidNameCharacters(attribute) + "\")";
                    }
                    attributes.Add(attributeString);
                }
            }
            if (physicalLevel == 0 || configuration.connections[path].Length - 1 == physicalLevel) {
                // Only the end levels request this value, because rows are identified by their
                // left and right objects; the attribute is symbol unless rowCombiningAttribute is
                // set.
                var rowCombiningAttr = configuration.rowCombiningAttribute != null ? configuration.rowCombiningAttribute : "symbol";
                attributes.Add(rowCombiningAttr + "(as=\"rowcombiningattribute\")");
            }

            return attributes;
        }

        /// <summary>
        /// Combines the node's element types with its free filter. Example: elementTypes ["A","B"]
        /// with filter x gives (typename="A" OR typename="B") AND (x). A first type of "*" means no
        /// type restriction, which leaves just the filter or an empty string.
        /// </summary>
        private string getFilter(int path, int physicalLevel) {
            string filter = "";
            if (configuration.connections[path][physicalLevel].elementTypes != null && configuration.connections[path][physicalLevel].elementTypes[0] != "*") {
                filter = "typename=\"" + String.Join("\" OR typename=\"", configuration.connections[path][physicalLevel].elementTypes) + "\"";
                if (configuration.connections[path][physicalLevel].filter != null && configuration.connections[path][physicalLevel].filter != "") {
                    filter = "(" + filter + ") AND (" + configuration.connections[path][physicalLevel].filter + ")";
                }
            } else {
                if (configuration.connections[path][physicalLevel].filter != null && configuration.connections[path][physicalLevel].filter != "") {
                    filter = configuration.connections[path][physicalLevel].filter;
                }
            }
            return filter;
        }

        /// <summary>
        /// Lists connection column keys in the form processLevel writes them. For each path 0 node
        /// index i, it adds the leftRelation key, the rightRelation key, then the middle attributes
        /// as "level{i}_" plus the stripped expression; the first and last nodes add only relation
        /// keys. getConnectionAttributeLabels must produce labels in exactly this order.
        /// </summary>
        private List<string> getConnectionAttributes() {
            var result = new List<string>();
            int i = 0;
            foreach (ImpactAnalysisNode node in configuration.connections[0]) {
                if (node.connectionToPreviousAsAttribute) {
                    result.Add("level" + i + "_leftRelation");
                }
                if (node.connectionToNextAsAttribute) {
                    result.Add("level" + i + "_rightRelation");
                }
                if (i != 0 && i != configuration.connections[0].Length - 1) {
                    var attributes = (node.attributes == null) ? new string[0] : node.attributes;
                    foreach (var a in attributes) {
                        result.Add("level" + i + "_" + removeNonValidNameCharacters(a));
                    }
                }
                i++;
            }
            return result;
        }

        /// <summary>
        /// Runs parallel to getConnectionAttributes, giving one label per key. Relation columns use
        /// "Relation name" when no label is configured.
        /// </summary>
        private List<string> getConnectionAttributeLabels() {
            var result = new List<string>();
            int i = 0;
            foreach (ImpactAnalysisNode node in configuration.connections[0]) {
                if (node.connectionToPreviousAsAttribute) {
                    // add attribute label (leftRelation)
                    if (node.connectionToPreviousAttributeLabel != null) {
                        result.Add(node.connectionToPreviousAttributeLabel);
                    } else {
                        result.Add("Relation name");
                    }
                }
                if (node.connectionToNextAsAttribute) {
                    if (node.connectionToNextAttributeLabel != null) {
                        result.Add(node.connectionToNextAttributeLabel);
                    } else {
                        result.Add("Relation name");
                    }
                }
                if (i != 0 && i != configuration.connections[0].Length - 1) {
                    var attributes = (configuration.connections[0][i].attributeLabels == null) ? new string[0] : configuration.connections[0][i].attributeLabels;
                    foreach (var a in attributes) {
                       result.Add(a);
                    }
                }
                i++;
            }
            return result;
        }
        /// <summary>
        /// Keeps the input order and applies one data type and one format string to every value.
        /// </summary>
        private List<string> formatValues(List<string> values, string columnFormat, string formatting) {
            List<string> formattedValues = new List<string>();
            for (int i = 0; i < values.Count; i++) {
                formattedValues.Add(formatValue(values[i], columnFormat, formatting));
            }
            return formattedValues;
        }

        /// <summary>
        /// Converts a value by the column's data type; anything other than datetime, date or
        /// numeric is returned as is. datetime must match the exact pattern with milliseconds and a
        /// zone and is adjusted to UTC. date reads only the first ten characters as year-month-day,
        /// and numeric is parsed with the invariant culture. Values that do not fit throw, and
        /// output uses the current culture with the given format string.
        /// </summary>
        private string formatValue(string value, string columnFormat, string formatting) {
            if (value == null || value == "") return "";
            if (columnFormat == "datetime") {
                //API gives date in format 2016-11-27T17:16:29.411Z (K also reads an offset such as +02:00)
                return DateTime.ParseExact(value, "yyyy-MM-ddTHH:mm:ss.fffK", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal).ToString(formatting);
            } else if(columnFormat == "date"){
                value = value.Substring(0, 10);
                return DateTime.ParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture).ToString(formatting);
            } else if (columnFormat == "numeric") {
                return Double.Parse(value, CultureInfo.InvariantCulture).ToString(formatting);
            } else {
                return value;
            }
        }

        /// <summary>
        /// With no configured mappings the input list itself is returned, not a copy, so the
        /// caller's Sort then reorders the list held in combinedData.
        /// </summary>
        private List<string> mapValues(List<string> input) {
            if (configuration.mappings == null) return input;
            List<string> output = new List<string>();
            foreach (var a in input) {
                output.Add(mapValue(a));
            }
            return output;
        }

        /// <summary>
        /// Values without a mapping entry pass through unchanged.
        /// </summary>
        private string mapValue(string value) {
            if (configuration.mappings == null) return value;
            if (!mappings.ContainsKey(value)) return value;
            return mappings[value];
        }

        private ICollection<string> removeEmpties(ICollection<string> input) {
            while (input.Remove(""));
            return input;
        }

        private static string encodeScriptArgument(string value) {
            var sb = new StringBuilder();
            foreach (char c in value ?? "") {
                if (char.IsLetterOrDigit(c) || c == '-' || c == '_' || c == '.') sb.Append(c);
                else sb.Append("\\u").Append(((int)c).ToString("x4"));
            }
            return WebUtility.HtmlEncode(sb.ToString());
        }

        /// <summary>
        /// Example: prop(key="x") becomes propkeyx, the same form used in query aliases and
        /// attribute lookup keys.
        /// </summary>
        private string removeNonValidNameCharacters(string input) {
            foreach (String s in NON_VALID_NAME_CHARACTERS) {
                input = input.Replace(s, "");
            }
            return input;
        }

        /// <summary>
        /// Falls back to ", " for a negative index, a missing separator array or an index past its
        /// end. processLevel passes a logical level here, while constructResultTable passes a
        /// column index.
        /// </summary>
        private string getSeparator(int columnNumber) {
            if (columnNumber < 0 || configuration.separator == null || configuration.separator.Length <= columnNumber) return DEFAULT_SEPARATOR;
            return configuration.separator[columnNumber];
        }

        /// <summary>
        /// The first entry of a column's format array is its data type; an absent, null or empty
        /// entry gives "string".
        /// </summary>
        private string getColumnDatatype(int columnNumber) {
            if (columnNumber < 0 || configuration.columnFormats == null || configuration.columnFormats.Length <= columnNumber || configuration.columnFormats[columnNumber] == null || configuration.columnFormats[columnNumber].Length == 0) return DEFAULT_COLUMN_DATATYPE;
            return configuration.columnFormats[columnNumber][0];
        }

        /// <summary>
        /// The second entry of a column's format is the format string passed to ToString; without
        /// one the value's general format is used.
        /// </summary>
        private string getColumnFormatting(int columnNumber) {
            if (columnNumber < 0 || configuration.columnFormats == null || configuration.columnFormats.Length <= columnNumber || configuration.columnFormats[columnNumber] == null || configuration.columnFormats[columnNumber].Length < 2) return "";
            return configuration.columnFormats[columnNumber][1];
        }

    }
}
