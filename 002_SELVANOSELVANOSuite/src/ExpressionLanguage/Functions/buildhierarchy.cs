/*
 * Turns a flat DataSet of instance rows, each naming an object id and a parent object id, into a
 * tree-ordered DataSet. The output has the input columns plus three appended columns: a unique
 * hierarchy id, the hierarchy parent id and a zero-based level. evaluate validates the column
 * arguments and fills the lookup dictionaries from the input rows. It then calls
 * buildhierarchyNode for each instance hung under the root, and each node emits its row before
 * recursing into the instances whose parent is its object id. The dictionaries and the output set
 * are fields shared by both methods and start empty, so evaluate relies on running on a fresh
 * object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.SELVANOWebServices;
namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class buildhierarchy : ExpressionFunctionBase
    {
        /// <summary>
        /// Pseudo object id that collects rows with no known parent; it also becomes the hierarchy
        /// parent id of every top-level output row.
        /// </summary>
        static string ROOT_ID = "root";

        private DataSet inputDataSet;
        private DataSet outputDataSet;
        /// <summary>
        /// Maps an object id, or ROOT_ID, to the instance ids of rows whose parent object id equals
        /// it, in input row order.
        /// </summary>
        private Dictionary<string, List<string>> childObjects = new Dictionary<string, List<string>>();
        private Dictionary<string, int> rowNumbers = new Dictionary<string, int>();
        /// <summary>
        /// Counts the output rows each instance has produced so far; an instance is reached once
        /// per emitted row of its parent object, so it can appear more than once.
        /// </summary>
        private Dictionary<string, int> numberOfInstancesAdded = new Dictionary<string, int>();
        /// <summary>
        /// Instance id to the object id of its row, used later to look up that instance's children.
        /// </summary>
        private Dictionary<string, string> correspondingObjectIds = new Dictionary<string, string>();
        string filteringFormula = null;
        string sortingFormula = null;

        public buildhierarchy(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 7, new string[] { "DataSet", "String", "String", "String", "String", "String", "String", "String", "String" }, false)
        {

        }

        public override object evaluate()
        {
            inputDataSet = (DataSet)parameters[0];
            if (inputDataSet == null) return null;

            //Instance id column name
            int instanceIdColumn = inputDataSet.getColumnNumber((string)parameters[1]);
            if (instanceIdColumn == -1) throw new Exception("Instance id column not found in BuildHierarchy function");
            int objectIdColumn = inputDataSet.getColumnNumber((string)parameters[2]);
            if (objectIdColumn == -1) throw new Exception("Object id column not found in BuildHierarchy function");
            int parentIdColumn = inputDataSet.getColumnNumber((string)parameters[3]);
            if (parentIdColumn == -1) throw new Exception("Parent object id column not found in BuildHierarchy function");

            //Hierarchy id column name
            string hierarchyIdColumnName = (string)parameters[4];
            if (string.IsNullOrEmpty(hierarchyIdColumnName)) throw new Exception("Hierarchy id column name is empty in BuildHierarchy function");
            // The three new names must not clash with input columns because they are appended to
            // the same output schema.
            if (inputDataSet.getColumnNumber(hierarchyIdColumnName) > -1) throw new Exception("Hierarchy id column name was already in the dataset in BuildHierarchy function");

            //Hierarchy parent id column name
            string hierarchyParentIdColumnName = (string)parameters[5];
            if (string.IsNullOrEmpty(hierarchyParentIdColumnName)) throw new Exception("Hierarchy parent id column name is empty in BuildHierarchy function");
            if (inputDataSet.getColumnNumber(hierarchyParentIdColumnName) > -1) throw new Exception("Hierarchy parent id column name was already in the dataset in BuildHierarchy function");

            //Hierarchy level column name
            string hierarchyLevelColumnName = (string)parameters[6];
            if (string.IsNullOrEmpty(hierarchyLevelColumnName)) throw new Exception("Level column name is empty in BuildHierarchy function");
            if (inputDataSet.getColumnNumber(hierarchyLevelColumnName) > -1) throw new Exception("Level column name was already in the dataset in BuildHierarchy function");

            //filtering formula
            if (parameters.Length > 7) filteringFormula = (string)parameters[7];

            //sorting fomrula
            if (parameters.Length > 8) sortingFormula = (string)parameters[8];

            //init child mapping
            childObjects.Add(ROOT_ID, new List<string>());
            // The first pass registers every object id so the second pass can tell a known parent
            // from an unknown one whatever the row order.
            for (int i = 0; i < inputDataSet.rowsCount(); i++)
            {
                string objectId = (string)inputDataSet.getCell(objectIdColumn,i);
                if (!childObjects.ContainsKey(objectId)) childObjects.Add(objectId, new List<string>());
            }

            //construct child mapping
            for (int i = 0; i < inputDataSet.rowsCount(); i++)
            {
                string instanceId = (string)inputDataSet.getCell(instanceIdColumn, i);
                string objectId = (string)inputDataSet.getCell(objectIdColumn, i);
                string parentObjectId = (string)inputDataSet.getCell(parentIdColumn, i);
                // Unknown parents, including an empty or null one, attach the row to the root.
                if (parentObjectId == null || !childObjects.ContainsKey(parentObjectId)) parentObjectId = ROOT_ID;
                childObjects[parentObjectId].Add(instanceId);
                // The row index lets buildhierarchyNode copy the instance's full input row later.
                rowNumbers[instanceId] = i;
                numberOfInstancesAdded[instanceId] = 0;
                correspondingObjectIds[instanceId] = objectId;
            }

            //build the output dataset
            List<string> outputColumnNames = new List<string>(inputDataSet.getColumns());
            outputColumnNames.Add(hierarchyIdColumnName);
            outputColumnNames.Add(hierarchyParentIdColumnName);
            outputColumnNames.Add(hierarchyLevelColumnName);
            outputDataSet = new DataSet(outputColumnNames.ToArray());

            //process recursively starting from the root objects
            List<string> rootChilds = childObjects[ROOT_ID];
            // Top-level instances get ROOT_ID as parent and level 0; descendants are visited
            // depth-first, so each subtree directly follows its parent row.
            for (int i=0;i<rootChilds.Count;i++)
            {
                buildhierarchyNode(rootChilds[i], ROOT_ID, 0);
            }

            return outputDataSet;
        }

        /// <summary>
        /// Emits one row for instanceId and then recurses into the instances attached to its object
        /// id, passing the new row's id as their parent and level + 1. Example: rows i1 and i2 both
        /// have object A, and instance c has parent A; c is first emitted under i1 with id "c",
        /// then under i2 with id "c.1" and parent "i2".
        /// </summary>
        private void buildhierarchyNode(string instanceId, string hierarchyParentId, int level)
        {
            List<object> originalRowData = new List<object>(inputDataSet.getRow(rowNumbers[instanceId]).getData());
            //apply filtering
            if (!string.IsNullOrEmpty(filteringFormula))
            {
                Dictionary<string, object> args = new Dictionary<string, object>();
                for (int colIndex = 0; colIndex < originalRowData.Count; colIndex++)
                {
                    // The filter sees each input column as a variable named after the column; the
                    // hierarchy columns are not available to it.
                    args[inputDataSet.getColumnName(colIndex)] = originalRowData[colIndex];
                }
                bool result = context.getExpressionEngine().evaluateExpressionAsBoolean(filteringFormula, args);
                // A rejected row returns before it is emitted or counted, so its whole subtree is
                // left out too.
                if (!result) return;
            }
            //create unique id
            string currentId = null;
            // The first emission keeps the plain instance id; later ones get ".1", ".2" and so on
            // in visit order.
            if (numberOfInstancesAdded[instanceId] == 0)
            {
                currentId = instanceId;
            }
            else
            {
                currentId = instanceId + "." + numberOfInstancesAdded[instanceId];
            }
            numberOfInstancesAdded[instanceId]++;

            //store the row and related hierarchy information to the output dataset
            originalRowData.Add(currentId);
            originalRowData.Add(hierarchyParentId);
            originalRowData.Add(level);
            outputDataSet.addRow(originalRowData.ToArray());

            //map row index and object id
            string objectId = correspondingObjectIds[instanceId];
            // A row without an object id can't be anyone's parent, so the recursion stops here.
            if (string.IsNullOrEmpty(objectId)) return;
            if (!childObjects.ContainsKey(objectId)) return;

            //process childobjects
            List<string> childInstances = childObjects[correspondingObjectIds[instanceId]];
            for (int i=0;i<childInstances.Count;i++)
            {
                buildhierarchyNode(childInstances[i], currentId, level+1);
            }
        }
    }
}
