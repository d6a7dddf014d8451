/*
 * Converts a date and time to the number of days, with the fraction of the day, elapsed since the
 * reference day built below; a null input gives null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.SELVANOWebServices;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
  public class tometricsdateformat : ExpressionFunctionBase
  {
    public tometricsdateformat(IFunctionArguments args, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, new string[] { "datetime" }) {}
    public override object evaluate()
    {
      var dateTimeObj = parameters[0];

      if (dateTimeObj == null)
        return null;

      var dateTime = (DateTime)dateTimeObj;
      var day1900 = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
      // Only raw tick counts are subtracted, so the input's Kind is not converted first; noon of
      // the day after the reference day gives 1.5, and earlier moments give negative values.
      var diffTicks = dateTime.Ticks - day1900.Ticks;
      var diff = new TimeSpan(diffTicks);
      return diff.TotalDays;
    }
  }
}
