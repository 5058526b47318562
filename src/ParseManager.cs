/*
 * Registers LitJson importers so that JsonMapper can fill fields whose C# type differs from the
 * JSON value's type. For example, a JSON 42 can fill a string field as "42", a double can fill a
 * float, and a number can fill a long-typed double field. Numeric timestamps become DateTime
 * through TimeManager. A JSON number may be read as int, long or double depending on its size and
 * form, so each of these is registered. This must run before any mapping that depends on these
 * conversions.
 */
using LitJson;

public class ParseManager : CSharpSingleton<ParseManager>
{
    public void RegisterCustomJsonTypeImporter()
    {
        ImporterFunc<int, string> intTostringConvert = delegate(int input)
        {
            return input + string.Empty;
        };
        JsonMapper.RegisterImporter(intTostringConvert);

        ImporterFunc<double, float> doubleToFloatConvert = delegate(double input)
        {
            return (float) input;
        };
        JsonMapper.RegisterImporter(doubleToFloatConvert);

        ImporterFunc<double, System.DateTime> doubleToDateTime = delegate(double timestamp)
        {
            return TimeManager.Instance.GetDateTimeFromTimestamp(timestamp);
        };
        JsonMapper.RegisterImporter<double, System.DateTime>(doubleToDateTime);

        ImporterFunc<long, System.DateTime> longToDateTime = delegate(long timestamp)
        {
            return TimeManager.Instance.GetDateTimeFromTimestamp(timestamp);
        };
        JsonMapper.RegisterImporter<long, System.DateTime>(longToDateTime);

        ImporterFunc<int, System.DateTime> intToDateTime = delegate(int timestamp)
        {
            return TimeManager.Instance.GetDateTimeFromTimestamp(timestamp);
        };
        JsonMapper.RegisterImporter<int, System.DateTime>(intToDateTime);

        ImporterFunc<long, double> longToDouble = delegate(long input)
        {
            double output = input;
            return output;
        };
        JsonMapper.RegisterImporter(longToDouble);
    }
}
