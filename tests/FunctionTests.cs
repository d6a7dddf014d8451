/*
 * Tests the built-in expression functions in groups, through one engine set up with a log level
 * and three settings. Each test puts intermediate results (data sets, arrays, a parsed XML
 * document) into vars, and later expressions reach them as [name]. xUnit makes a new instance for
 * each test, so vars starts empty every time. E returns the raw object. Show prints it with
 * presentObjectAsString: arrays as [..], data sets as {{[headers], {row}, ...}} and null as
 * [null]. Failure gathers the whole chain of exception messages, from this engine or from another
 * one it is given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SELVANO.SELVANOSuite.ExpressionLanguage;
using Xunit;

/// <summary>
/// The expression functions that need nothing outside, one test a group, through the engine.
/// </summary>
public class FunctionTests
{
    /// <summary>
    /// Each AddDataSetRow returns the set with one more row, so the rows are bob, ann, cid in that
    /// order; data set rows count from 1, so row 2 is ann.
    /// </summary>
    private const string PEOPLE = "AddDataSetRow(AddDataSetRow(AddDataSetRow(CreateDataSet(StringToArray('name,age,city', ',')), 'bob', 30, 'oslo'), 'ann', 25, 'rome'), 'cid', 40, 'oslo')";
    /// <summary>
    /// With loglevel verbose the log records each function start, which GetLog is checked for
    /// later; ApplicationSetting can read mysetting but gives null for password.
    /// </summary>
    private readonly IExpressionEngine engine = ExpressionCoreTests.Engine(new Dictionary<string, string> { { "loglevel", "verbose" }, { "password", "secret" }, { "mysetting", "v1" } });
    private readonly Dictionary<string, object> vars = new Dictionary<string, object>();

    private object E(string expression)
    {
        return engine.evaluateExpressionAsObject(expression, vars);
    }

    private string Show(string expression)
    {
        // The format string applies to any dates inside the value shown.
        return SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServicesExtensionsContext.presentObjectAsString(E(expression), "yyyy-MM-dd HH:mm");
    }

    [Fact]
    public void DataSets()
    {
        vars["ds"] = E(PEOPLE);
        vars["towns"] = E("AddDataSetRow(AddDataSetRow(CreateDataSet(StringToArray('town,country', ',')), 'oslo', 'no'), 'paris', 'fr')");
        vars["limit"] = 26;
        // The condition is evaluated for each row, with both the row's columns and outer variables
        // such as [limit] in scope; only bob (30) and cid (40) are over 26.
        Assert.Equal("{{[\"name\",\"age\",\"city\"], {\"bob\",30,\"oslo\"}, {\"cid\",40,\"oslo\"}}}", Show("Where([ds], '[age] > [limit]')"));
        // AddColumn evaluates its expression for each row: 30+1, 25+1, 40+1.
        Assert.Equal("[31,26,41]", Show("DataSetColumnToArray(AddColumn([ds], 'older', '[age] + 1'), 'older')"));
        Assert.Equal("{{[\"name\",\"age\"], {\"bob\",30}, {\"ann\",25}, {\"cid\",40}}}", Show("RemoveColumns([ds], ItemsToArray('city'))"));
        Assert.Equal(25, E("DataSetCell([ds], 'age', 2)"));
        Assert.Equal("[\"ann\",25,\"rome\"]", Show("DataSetRowToArray([ds], 2)"));
        Assert.Equal(2, E("DataSetSize(ArrayToDataset(ItemsToArray('a', 'b'), 'col'))"));
        // A desc suffix reverses the order: ages 40, 30, 25.
        Assert.Equal("[\"cid\",\"bob\",\"ann\"]", Show("DataSetColumnToArray(SortBy([ds], 'age desc'), 'name')"));
        // Each aggregate expression sees a column as the array of its group's values: oslo has bob
        // and cid, so 2 rows and 30+40=70; rome has ann alone, 25.
        Assert.Equal("{{[\"city\",\"n\",\"total\"], {\"oslo\",2,70}, {\"rome\",1,25}}}", Show("GroupBy([ds], ItemsToArray('city'), ItemsToArray('n', 'total'), ItemsToArray('ArraySize([name])', 'Sum([age])'))"));
        Assert.Equal(3, E("DataSetSize(Distinct(Union([ds], [ds])))"));
        // Except drops the rows that also occur in the filtered set, which leaves only ann.
        Assert.Equal("[\"ann\"]", Show("DataSetColumnToArray(Except([ds], Where([ds], '[age] > 26')), 'name')"));
        Assert.Equal(2, E("DataSetSize(Intersect([ds], Where([ds], '[age] > 26')))"));
        // The right set's columns follow the left set's; ann's city rome matches no town, so her
        // row is left out.
        Assert.Equal("{{[\"name\",\"age\",\"city\",\"town\",\"country\"], {\"bob\",30,\"oslo\",\"oslo\",\"no\"}, {\"cid\",40,\"oslo\",\"oslo\",\"no\"}}}", Show("InnerJoin([ds], [towns], '[city] = [town]')"));
        Assert.Equal(2, E("DataSetSize(InnerJoinEquals([ds], [towns], 'city', 'town'))"));
        // A null key matches nothing, so the join is empty.
        Assert.Equal(0, E("DataSetSize(InnerJoinEquals(AddDataSetRow(CreateDataSet(StringToArray('c', ',')), NullValue()), [towns], 'c', 'town'))"));
        // LeftJoin keeps all three people; RightJoin gives bob and cid for oslo plus paris alone,
        // 3; FullOuterJoin gives those plus ann, 4.
        Assert.Equal(3, E("DataSetSize(LeftJoin([ds], [towns], '[city] = [town]'))"));
        Assert.Equal(3, E("DataSetSize(RightJoin([ds], [towns], '[city] = [town]'))"));
        Assert.Equal(4, E("DataSetSize(FullOuterJoin([ds], [towns], '[city] = [town]'))"));
        // Each former column becomes a row headed by its name, so row 2 holds age and its three
        // values.
        Assert.Equal("[\"age\",30,25,40]", Show("DataSetRowToArray(Transpose([ds]), 2)"));
        // The arguments are row key, column key, value, an aggregate over [value] and the key
        // column's header; names come out sorted, and a missing pair holds 0, as oslo/ann does.
        Assert.Equal("{{[\"city\",\"ann\",\"bob\",\"cid\"], {\"oslo\",0,30,40}, {\"rome\",25,0,0}}}", Show("Matrix([ds], '[city]', '[name]', '[age]', 'Sum([value])', 'city')"));
        // Split makes one row for each item of the array that the expression returns for a row,
        // keeping row order.
        Assert.Equal("[\"bob\",\"oslo\",\"ann\",\"rome\",\"cid\",\"oslo\"]", Show("DataSetColumnToArray(Split([ds], 'part', 'ItemsToArray([name], [city])'), 'part')"));
        vars["tree"] = E("AddDataSetRow(AddDataSetRow(CreateDataSet(StringToArray('iid,oid,pid', ',')), 'i1', 'o1', ''), 'i2', 'o2', 'o1')");
        // i2's pid o1 matches i1's oid, so i2 gets hpid i1 and level 1.
        Assert.Equal("[\"i2\",\"o2\",\"o1\",\"i2\",\"i1\",1]", Show("DataSetRowToArray(BuildHierarchy([tree], 'iid', 'oid', 'pid', 'hid', 'hpid', 'level'), 2)"));
        // A row whose pid is null gets hpid root and level 0.
        Assert.Equal("[\"i3\",\"o3\",[null],\"i3\",\"root\",0]", Show("DataSetRowToArray(BuildHierarchy(AddDataSetRow([tree], 'i3', 'o3', NullValue()), 'iid', 'oid', 'pid', 'hid', 'hpid', 'level'), 3)"));
    }

    [Fact]
    public void ArraysAndAggregates()
    {
        vars["a"] = E("StringToArray('c,a,b,a', ',')");
        // The arguments are start, step and count: 10, 7, 4, 1.
        Assert.Equal("[10,7,4,1]", Show("GenerateNumberArray(10, -3, 4)"));
        Assert.Equal(4, E("ArraySize([a])"));
        Assert.Equal("[\"a\",\"a\",\"b\",\"c\"]", Show("ArraySort([a])"));
        Assert.Equal("[\"a\",\"b\",\"a\",\"c\"]", Show("ArrayReverse([a])"));
        // Each element is [item]; the quotes are escaped once for C# and once for the quoted
        // expression inside.
        Assert.Equal("[\"a\",\"a\"]", Show("ArrayWhere([a], '[item] = \\'a\\'')"));
        // The second array's items are appended and the first array's repeats stay; a null second
        // array leaves the first as it was.
        Assert.Equal("[\"c\",\"a\",\"b\",\"a\",\"z\"]", Show("ArrayUnion([a], ItemsToArray('z'))"));
        Assert.Equal("[\"c\",\"a\",\"b\",\"a\"]", Show("ArrayUnion([a], NullValue())"));
        // Every matching item is kept, repeats included; ArrayUnique keeps first occurrences in
        // their order.
        Assert.Equal("[\"a\",\"a\"]", Show("ArrayIntersect([a], ItemsToArray('a', 'q'))"));
        Assert.Equal("[\"c\",\"b\"]", Show("ArrayExcept([a], ItemsToArray('a'))"));
        Assert.Equal("[\"c\",\"a\",\"b\"]", Show("ArrayUnique([a])"));
        // Array positions count from 0: c is at 0 and b at 2; ItemAt uses the same numbering.
        Assert.Equal(2, E("IndexOfInArray([a], 'b')"));
        Assert.Equal(2, E("IndexOfAnyInArray([a], ItemsToArray('q', 'b'))"));
        Assert.Equal("a", E("ItemAt([a], 1)"));
        Assert.Equal("c-a-b-a", E("Concatenate([a], '-')"));
        Assert.Equal("[\"C\",\"A\",\"B\",\"A\"]", Show("Transform([a], 'ToUpper([value])')"));
        // Replace swaps in a loop body in which Coalesce turns a null [previousresult] into 0; the
        // fold gives 1+2+3 = 6.
        Assert.Equal(6, E("Loop(ItemsToArray(1, 2, 3), '[previousresult] + [value]' )".Replace("[previousresult] + [value]", "Coalesce([previousresult], 0) + [value]")));
        Assert.Equal("x", E("OnlyValue(ItemsToArray('x'))"));
        // A sum that includes a double is a double; Average of ints is the double 2.0.
        Assert.Equal(6.5, E("Sum(ItemsToArray(1, 2.5, 3))"));
        Assert.Equal(2.0, E("Average(ItemsToArray(1, 2, 3))"));
        Assert.Equal(true, E("Maximum(ItemsToArray(1, 7, 3)) = 7 and Minimum(ItemsToArray(4, 7, 3)) = 3"));
        // With an even count the two middle values of 3, 4, 7, 10 are averaged: (4+7)/2 = 5.5.
        Assert.Equal(5.5, E("Median(ItemsToArray(4, 7, 3, 10))"));
        // Maximum, Minimum and Median of an array holding only null each give null.
        Assert.Equal("[[null],[null],[null]]", Show("ItemsToArray(Maximum(ItemsToArray(NullValue())), Minimum(ItemsToArray(NullValue())), Median(ItemsToArray(NullValue())))"));
    }

    [Fact]
    public void StringsConversionsAndValues()
    {
        Assert.Equal(true, E("Contains('hello', 'ell') and StartsWith('hello', 'he') and EndsWith('hello', 'lo')"));
        // l occurs at 2 and 3; the last one is at 3.
        Assert.Equal(3, E("LastIndexOf('hello', 'l')"));
        // Substring takes a start and a length, or only a start; Length's 5 is concatenated as
        // text.
        Assert.Equal("ell|llo|5", E("Substring('hello', 1, 3) + '|' + Substring('hello', 2) + '|' + Length('hello')"));
        Assert.Equal("e", E("CharAt('hello', 1)"));
        Assert.Equal("a+b+c", E("Replace('a-b-c', '-', '+')"));
        // With an array, Trim strips those characters instead of whitespace.
        Assert.Equal("xx|xx", E("Trim('  xx  ') + '|' + Trim('--xx--', StringToArray('-', ','))"));
        Assert.Equal("abc ABC", E("ToLower('AbC') + ' ' + ToUpper('AbC')"));
        // Characters outside the allowed set abc are replaced by _, so the slash becomes _.
        Assert.Equal("a_bc", E("RemoveIllegalChars('a/bc', 'abc', '_')"));
        // HtmlEncode escapes <, & and >; UrlEncode turns a space into + and & into %26.
        Assert.Equal("&lt;a&amp;b&gt; a+b%26c", E("HtmlEncode('<a&b>') + ' ' + UrlEncode('a b&c')"));
        // A text containing a single quote becomes an XPath concat() call in which the quote is
        // wrapped in double quotes.
        Assert.Equal("concat('it', \"'\", 's')", E("XPathEncode('it\\'s')"));
        Assert.Equal("1234.50", E("NumberToString(1234.5, '0.00')"));
        Assert.Equal("12|2020", E("ConvertToString(12) + '|' + ConvertToString(NewDateTime(2020, 1, 2, 0, 0, 0, 0), 'yyyy')"));
        // ConvertToInt returns a long; ConvertToDouble falls back to its second argument when the
        // text is not a number.
        Assert.Equal(42L, E("ConvertToInt('42')"));
        Assert.Equal(1.5, E("ConvertToDouble('x', 1.5)"));
        Assert.Equal(true, E("IsNumeric('4.5') and not IsNumeric('abc') and IsNull(NullValue()) and not IsNull('a')"));
        // DataType gives the .NET type name.
        Assert.Equal("Int32", E("DataType(1)"));
        Assert.Equal("b", E("Coalesce(NullValue(), 'b')"));
        Assert.Equal("z", E("SwitchCase(5, 1, 'a', 2, 'b', 'z')"));
        Assert.Equal("[1,\"a\"]", E("PresentObjectAsString(ItemsToArray(1, 'a'))"));
        // The second, third and fourth dot-separated parts of the full id.
        Assert.Equal("12/34/56", E("ModelIdFromFullId('PG.12.34.56') + '/' + ObjectIdFromFullId('PG.12.34.56') + '/' + InstanceIdFromFullId('PG.12.34.56')"));
        // InRange includes both bounds.
        double random = (double)E("Random()");
        Assert.InRange(random, 0, 1);
    }

    [Fact]
    public void DatesAndTimes()
    {
        vars["d"] = E("NewDateTime(2021, 3, 15, 10, 20, 30, 0)");
        // GetDate drops the time of day.
        Assert.Equal(new DateTime(2021, 3, 15), E("GetDate([d])"));
        // Day, month and year are numbers without padding, joined as text.
        Assert.Equal("15.3.2021", E("GetDay([d]) + '.' + GetMonth([d]) + '.' + GetYear([d])"));
        Assert.Equal(new DateTime(2021, 3, 15, 10, 20, 30).Ticks, E("GetTicks([d])"));
        Assert.Equal(new DateTime(2021, 5, 15, 10, 20, 30), E("AddMonths([d], 2)"));
        // The milliseconds are a double: 1500 moves 30 s to 31.5 s.
        Assert.Equal(new DateTime(2021, 3, 15, 10, 20, 31, 500), E("AddMilliseconds([d], 1500.0)"));
        Assert.Equal(new TimeSpan(1, 2, 3, 4, 5), E("TimeSpan(1, 2, 3, 4, 5)"));
        // With three arguments TimeSpan reads days, hours, minutes, unlike the .NET constructor:
        // plus one day, minus one hour gives 9:20:30 on the next day.
        Assert.Equal(new DateTime(2021, 3, 16, 9, 20, 30), E("SubtractTimeSpan(AddTimeSpan([d], TimeSpan(1, 0, 0)), TimeSpan(0, 1, 0))"));
        // -1 means the first date is earlier.
        Assert.Equal(-1, E("CompareDates([d], AddMonths([d], 1))"));
        Assert.Equal("2021/03/15", E("DateToString([d], false, 'yyyy/MM/dd')"));
        Assert.Equal(new DateTime(2021, 3, 15), E("StringToDate('15.03.2021', false, 'dd.MM.yyyy')"));
        // A round trip through the metrics date format gives back the same value.
        Assert.Equal(E("[d]"), E("FromMetricsDateFormat(ToMetricsDateFormat([d]))"));
        Assert.IsType<DateTime>(E("CurrentDateTime()"));
    }

    [Fact]
    public void Dictionaries()
    {
        // Keys and values are paired by position; a missing key gives the optional third argument.
        vars["dict"] = E("Dictionary(ItemsToArray('a', 'b'), ItemsToArray(1, 2))");
        Assert.Equal(2, E("GetDictionaryValue([dict], 'b')"));
        Assert.Equal("def", E("GetDictionaryValue([dict], 'zz', 'def')"));
    }

    [Fact]
    public void Xml()
    {
        vars["xml"] = "<r><e id=\"1\" name=\"one\"/><e id=\"2\" name=\"two\"/></r>";
        vars["xsd"] = "<xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\"><xs:element name=\"r\"><xs:complexType><xs:sequence>" +
            "<xs:element name=\"e\" maxOccurs=\"unbounded\"><xs:complexType><xs:attribute name=\"id\"/><xs:attribute name=\"name\"/></xs:complexType></xs:element>" +
            "</xs:sequence></xs:complexType></xs:element></xs:schema>";
        // The text is validated against the schema; a root element that the schema does not
        // declare makes XmlDocument throw, as the last assertion checks.
        vars["doc"] = E("XmlDocument([xml], [xsd])");
        // A namespace prefix and URI follow the path even when the path uses neither.
        Assert.Equal("two", E("XmlAttribute(SelectXmlElement([doc], '/r/e[@id=2]', 'p', 'urn:p'), 'name')"));
        Assert.Equal(2, E("ArraySize(SelectXmlElements([doc], '/r/e', 'p', 'urn:p'))"));
        // XPath positions count from 1, so e[1] is the first e.
        Assert.Equal("one", E("SelectXmlAttribute([doc], '/r/e[1]', 'p', 'urn:p', 'name')"));
        Assert.Equal("[\"one\",\"two\"]", Show("SelectXmlAttributes([doc], '/r/e', 'p', 'urn:p', 'name')"));
        Assert.Throws<Exception>(() => E("XmlDocument('<q/>', [xsd])"));
    }

    [Fact]
    public void EvaluationAndApplication()
    {
        vars["n"] = 2;
        // Eval runs its string as an expression with the current variables: 1 + 2.
        Assert.Equal(3, E("Eval('1 + [n]')"));
        // children maps each node to its child array; c gets an empty array, made by ArrayExcept
        // of x against x.
        vars["children"] = E("Dictionary(ItemsToArray('a', 'b', 'c'), ItemsToArray(ItemsToArray('b', 'c'), ItemsToArray('c'), ArrayExcept(ItemsToArray('x'), ItemsToArray('x'))))");
        // The second expression gives the children of [currentrecursionstep]; the recursion starts
        // at a, and the first expression sees the children's results as [recursionresult]: c(),
        // then b(c()), then a(b(c()),c()).
        Assert.Equal("a(b(c()),c())", E("ExecuteRecursion('[currentrecursionstep] + \\'(\\' + Concatenate([recursionresult], \\',\\') + \\')\\'', 'GetDictionaryValue([children], [currentrecursionstep])', 'a', false)"));
        Exception raised = Assert.Throws<Exception>(() => E("RaiseError('boom')"));
        // RaiseError's message is two levels down the exception chain.
        Assert.Equal("boom", raised.InnerException.InnerException.Message);
        Assert.Equal("v1", E("ApplicationSetting('mysetting')"));
        Assert.Null(E("ApplicationSetting('password')"));
        Assert.Equal("1.5.0 (2016-02-28)", E("ApplicationVersion()"));
        Assert.Equal("1.5.0 (2016-02-28)", E("ExpressionLanguageVersion()"));
        // UsageLog writes its message to the named file and returns an empty string; with verbose
        // logging, GetLog's lines then include the function's start.
        string file = Path.GetTempFileName();
        Assert.Equal("", E("UsageLog('used it', '" + file + "')"));
        Assert.Equal("used it", File.ReadAllText(file).Trim());
        Assert.Contains(" Start function: UsageLog", string.Join("\n", (string[])E("GetLog('yyyy')")));
    }

    private string Failure(string expression, IExpressionEngine other = null)
    {
        // Evaluates against this test's vars, even when another engine is given.
        return ExpressionCoreTests.Failure(() => (other ?? engine).evaluateExpressionAsObject(expression, vars));
    }

    [Fact]
    public void SharedRulesAndMendedSlips()
    {
        // Type and argument-count errors name the function in lower case and the type that was
        // found.
        Assert.Contains("In function \"length\" 1. parameter type must be of type \"string\". Encountered type was \"int32\".", Failure("Length(5)"));
        Assert.Contains("Function \"substring\" doesn't have enough parameters.", Failure("Substring('a')"));
        // With unsafecontext set, UsageLog is refused while Length still runs.
        IExpressionEngine unsafeEngine = ExpressionCoreTests.Engine(new Dictionary<string, string> { { "unsafecontext", "true" } });
        Assert.Contains("Function \"usagelog\" is not allowed to be used in an unsafe context", Failure("UsageLog('x', 'file.log')", unsafeEngine));
        Assert.Equal(3, unsafeEngine.evaluateExpressionAsObject("Length('abc')"));

        vars["ds"] = E(PEOPLE);
        Assert.Contains("Split expression is not allowed to be empty in Split", Failure("Split([ds], 'part', '')"));
        vars["reordered"] = E("AddDataSetRow(CreateDataSet(StringToArray('city,name,age', ',')), 'paris', 'dan', 50)");
        // Union matches columns by name, not by position, so the reordered row comes out as name,
        // age, city.
        Assert.Equal("[\"dan\",50,\"paris\"]", Show("DataSetRowToArray(Union([ds], [reordered]), 4)"));
        // Grouping on an empty column list puts every row in one group: 3 names and 30+25+40 = 95.
        Assert.Equal("{{[\"n\",\"total\"], {3,95}}}", Show("GroupBy([ds], ArrayExcept(ItemsToArray('x'), ItemsToArray('x')), ItemsToArray('n', 'total'), ItemsToArray('ArraySize([name])', 'Sum([age])'))"));
        // When the value cannot be formatted with the pattern, the third argument is returned;
        // without it the call throws.
        Assert.Equal("dflt", E("ConvertToString(TimeSpan(1, 0, 0), 'yyyy', 'dflt')"));
        Assert.Contains("Error in converting", Failure("ConvertToString(TimeSpan(1, 0, 0), 'yyyy')"));
    }
}
