/*
 * Formats a date from up to three optional string operands: the date, a .NET format string and a
 * culture name. A null operand falls back to a default: the current local time, the sortable "s"
 * pattern, or the current culture.
 */
using System.Globalization;
using MarkupGenerator.Core.TemplateExpressions.Base;

namespace MarkupGenerator.Core.TemplateExpressions.Expressions
{
	internal class DateExpr : StringExpression
	{
		public DateExpr(ITemplateExpression? date, ITemplateExpression? format, ITemplateExpression? locale) : base(date, format, locale)
		{
		}

		public override string? EvaluateString(IGenerationContext? ctx)
		{
			DateTime date = GetDate(ctx);
			string format = "s"; // By default the sortable date/time pattern is used

			if (Operands[1] != null)
			{
				format = Operands[1]!.EvaluateString(ctx)!;
			}

			if (Operands[2] == null)
			{
				return date.ToString(format);
			}
			else
			{
				string locale = Operands[2]!.EvaluateString(ctx)!;
				// GetCultureInfo throws for a culture name it does not know.
				return date.ToString(format, CultureInfo.GetCultureInfo(locale));
			}
		}

		private DateTime GetDate(IGenerationContext? ctx)
		{
			if (Operands[0] == null)
				return DateTime.Now;

			string date = Operands[0]!.EvaluateString(ctx)!;
			// The keywords now, utcnow and today are matched ignoring case. Any other text goes to
			// DateTime.Parse, which throws on text it cannot read.
			if (Enum.TryParse(date, true, out DateTypes dateType))
			{
				switch (dateType)
				{
					case DateTypes.now:
						return DateTime.Now;
					case DateTypes.utcnow:
						return DateTime.UtcNow;
					case DateTypes.today:
						return DateTime.Today;
					default:
						// Reached when the text is a number outside the enum, for example "5",
						// because Enum.TryParse also accepts numeric strings; "1", by contrast,
						// selects utcnow.
						throw new NotSupportedException();
				}
			}

			return DateTime.Parse(date);
		}

		public enum DateTypes
		{
			now,
			utcnow,
			today
		}
	}
}
