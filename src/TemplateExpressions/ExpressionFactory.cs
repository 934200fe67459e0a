/*
 * Turns a parsed tree of ExpressionParts into typed ITemplateExpression objects, checking argument
 * counts, operand types and nesting depth as it goes. A node with a non-blank Value is a bare
 * token. A node without one is a bracketed list: its first sub-part names the expression and the
 * remaining sub-parts are its arguments. Create calls itself for each argument with the level
 * raised by one, so include, config, configRef, if/elif, else, end and loaddict are rejected
 * anywhere but the root. A failed check throws instead of returning a partial tree.
 */
using MarkupGenerator.Core.TemplateExpressions.Base;
using MarkupGenerator.Core.TemplateExpressions.Expressions;

namespace MarkupGenerator.Core.TemplateExpressions
{
	internal static class ExpressionFactory
	{
		/// <summary>
		/// Parsing starts at level 0, which is the only level AssertLevel accepts.
		/// </summary>
		public static ITemplateExpression? Create(ExpressionParts exprParts)
		{
			return Create(exprParts, 0);
		}

		private static ITemplateExpression? Create(ExpressionParts exprParts, int level)
		{
			// A null node, or one with neither a value nor sub-parts, cannot name an expression,
			// so it is reported as a missing argument.
			if (IsEmpty(exprParts))
				throw new ArgumentNullException(nameof(exprParts));

			string exprAlias = GetAlias(exprParts);

			// Returns null rather than throwing when the index is past the last argument; dict
			// relies on this for its optional second argument. Other callers use the
			// null-forgiving operator only after CheckNumOfArgs has made sure the index exists.
			ITemplateExpression? GetOperandByIndex(int argIndex)
			{
				return argIndex < exprParts.SubParts!.Count ? Create(exprParts.SubParts[argIndex], level + 1) : null;
			}

			// Any nested occurrence, where level is above zero, throws.
			void AssertLevel()
			{
				if (level != 0)
					throw new Exception($"The \"{exprAlias}\" is allowed on top level only, but current level is {level + 1}");
			}

			void AssertBoolean(ITemplateExpression expr)
			{
				if (!expr.IsBoolean())
					throw new Exception($"Only boolean operand is allowed for the \"{exprAlias}\" expression.");
			}

			void AssertString(ITemplateExpression expr)
			{
				if (!expr.IsString())
					throw new Exception($"Only string operand is allowed for the \"{exprAlias}\" expression.");
			}

			// Aliases are matched case-sensitively, so an unquoted "If" reaches the default branch
			// and is rejected as unsupported.
			switch (exprAlias)
			{
				case "include":
				{
					AssertLevel();
					CheckNumOfArgs(exprParts, 1);

					ITemplateExpression filePathExpr = GetOperandByIndex(1)!;
					AssertString(filePathExpr);

					return new IncludeExpr(filePathExpr);
				}
				case "config":
				{
					AssertLevel();

					CheckNumOfArgs(exprParts, 1);
					// Unlike configRef, the argument is not built through Create: its raw Value is
					// wrapped directly, so it is never type-checked and must be a bare token with
					// a Value.
					var operand = new ConstStringExpr(exprParts.SubParts![1].Value!);
					return new ConfigExpr(operand, false);
				}
				case "configRef":
				{
					AssertLevel();
					CheckNumOfArgs(exprParts, 1);

					ITemplateExpression operand = GetOperandByIndex(1)!;
					// In this factory only the quoted-literal default branch produces a
					// ConstStringExpr, so the argument must be a literal and not a computed
					// string.
					if (operand is not ConstStringExpr)
						throw new Exception($"Only const string operand is allowed for the \"{exprAlias}\" expression.");

					return new ConfigExpr(operand, true);
				}
				case "if":
				case "elif":
				{
					AssertLevel();
					CheckNumOfArgs(exprParts, 1);

					ITemplateExpression condition = GetOperandByIndex(1)!;
					AssertBoolean(condition);

					// if and elif produce identical MaybeExpr nodes; the alias itself is not kept
					// in the result.
					return new MaybeExpr(condition);
				}
				case "else":
				{
					AssertLevel();
					CheckNumOfArgs(exprParts, 0);

					// else is represented as a MaybeExpr whose condition is null.
					return new MaybeExpr(null);
				}
				case "end":
				{
					AssertLevel();
					CheckNumOfArgs(exprParts, 0);

					// end yields no expression at all, so a top-level Create can return null even
					// for valid input.
					return null;
				}
				case "cond":
				{
					CheckNumOfArgs(exprParts, 3);

					ITemplateExpression condition = GetOperandByIndex(1)!;
					AssertBoolean(condition);

					ITemplateExpression ifTrue = GetOperandByIndex(2)!;
					ITemplateExpression ifFalse = GetOperandByIndex(3)!;
					// Both branches must have matching types, so the CondExpr has one type
					// whichever branch is taken.
					if (!ifTrue.CompareTypes(ifFalse))
						throw new Exception($"Only operands with the same types are allowed in the \"{exprAlias}\" expression.");

					return new CondExpr(condition, ifTrue, ifFalse);
				}
				case "and":
				case "or":
				{
					// The count includes the alias, so fewer than three sub-parts means fewer than
					// two operands; for example, (and x) has two sub-parts and fails with "was 1".
					if (exprParts.SubParts == null || exprParts.SubParts.Count < 3)
						throw new Exception($"Incorrect number of arguments for the \"{exprAlias}\" expression. Expected >= 2, but was {(exprParts.SubParts?.Count - 1) ?? 0}");

					// All operands are built before any is type-checked, so an invalid nested
					// operand throws from its own Create call first.
					var operands = exprParts.SubParts.Skip(1).Select(parts => Create(parts, level + 1)!).ToArray();
					if (operands.Any(op => !op.IsBoolean()))
						throw new Exception($"Only boolean operands is allowed for the \"{exprAlias}\" expression.");

					return exprAlias == "and" ? new AndExpr(operands) : new OrExpr(operands);
				}
				case "not":
				{
					CheckNumOfArgs(exprParts, 1);
					ITemplateExpression operand = GetOperandByIndex(1)!;
					AssertBoolean(operand);

					return new NotExpr(operand);
				}
				case "eq":
				case "ne":
				{
					CheckNumOfArgs(exprParts, 2);

					ITemplateExpression left = GetOperandByIndex(1)!;
					ITemplateExpression right = GetOperandByIndex(2)!;
					if (!left.CompareTypes(right))
						throw new Exception($"Only operands with the same types are allowed in the \"{exprAlias}\" expression.");

					return exprAlias == "eq" ? new EqExpr(left, right) : new NeqExpr(left, right);
				}
				case "dict":
				{
					if (exprParts.SubParts == null || exprParts.SubParts.Count < 2 || exprParts.SubParts.Count > 3)
						throw new Exception($"Incorrect number of arguments for the \"{exprAlias}\" expression. Expected 1 or 2, but was {(exprParts.SubParts?.Count - 1) ?? 0}");

					ITemplateExpression valPath = GetOperandByIndex(1)!;
					AssertString(valPath);

					// Null when only the path is given, because GetOperandByIndex returns null
					// past the end.
					ITemplateExpression? defaultVal = GetOperandByIndex(2);
					if (defaultVal != null)
						AssertString(defaultVal);

					return new DictExpr(valPath, defaultVal);
				}
				case "loaddict":
				{
					AssertLevel();
					CheckNumOfArgs(exprParts, 1);

					ITemplateExpression operand = GetOperandByIndex(1)!;
					AssertString(operand);

					return new LoadDictExpr(operand);
				}
				case "lower":
				{
					CheckNumOfArgs(exprParts, 1);

					ITemplateExpression operand = GetOperandByIndex(1)!;
					AssertString(operand);

					return new ToLowerExpr(operand);
				}
				case "upper":
				{
					CheckNumOfArgs(exprParts, 1);

					ITemplateExpression operand = GetOperandByIndex(1)!;
					AssertString(operand);

					return new ToUpperExpr(operand);
				}
				case "capitalize":
				{
					CheckNumOfArgs(exprParts, 1);

					ITemplateExpression operand = GetOperandByIndex(1)!;
					AssertString(operand);

					return new CapitalizeExpr(operand);
				}
				case "camelcase":
				{
					CheckNumOfArgs(exprParts, 1);

					ITemplateExpression operand = GetOperandByIndex(1)!;
					AssertString(operand);

					return new CamelCaseExpr(operand);
				}
				case "snakecase":
				{
					CheckNumOfArgs(exprParts, 1);

					ITemplateExpression operand = GetOperandByIndex(1)!;
					AssertString(operand);

					return new SnakeCaseExpr(operand);
				}
				case "dashcase":
				{
					CheckNumOfArgs(exprParts, 1);

					ITemplateExpression operand = GetOperandByIndex(1)!;
					AssertString(operand);

					return new DashCaseExpr(operand);
				}
				case "get":
				{
					CheckNumOfArgs(exprParts, 1);

					ITemplateExpression paramNameExpr = GetOperandByIndex(1)!;
					AssertString(paramNameExpr);

					return new GetExpr(paramNameExpr);
				}
				case "set":
				{
					CheckNumOfArgs(exprParts, 2);

					ITemplateExpression paramNameExpr = GetOperandByIndex(1)!;
					ITemplateExpression paramValueExpr = GetOperandByIndex(2)!;
					// Only the name must be a string; the value may be of any type.
					AssertString(paramNameExpr);

					return new SetExpr(paramNameExpr, paramValueExpr);
				}
				case "isset":
				{
					CheckNumOfArgs(exprParts, 1);

					ITemplateExpression paramNameExpr = GetOperandByIndex(1)!;
					AssertString(paramNameExpr);

					return new IsSetExpr(paramNameExpr);
				}
				case "fileexists":
				{
					CheckNumOfArgs(exprParts, 1);

					ITemplateExpression filePathExpr = GetOperandByIndex(1)!;
					AssertString(filePathExpr);

					return new FileExistsExpr(filePathExpr);
				}
				case "concat":
				{
					if (exprParts.SubParts == null || exprParts.SubParts.Count < 3)
						throw new Exception($"Incorrect number of arguments for the \"{exprAlias}\" expression. Expected >= 2, but was {(exprParts.SubParts?.Count - 1) ?? 0}");

					var operands = exprParts.SubParts.Skip(1).Select(parts => Create(parts, level + 1)!).ToArray();
					if (operands.Any(op => !op.IsString()))
						throw new Exception($"Only string operands is allowed for the \"{exprAlias}\" expression.");

					return new ConcatExpr(operands);
				}
				case "notnull":
				{
					if (exprParts.SubParts == null || exprParts.SubParts.Count < 3)
						throw new Exception($"Incorrect number of arguments for the \"{exprAlias}\" expression. Expected >= 2, but was {(exprParts.SubParts?.Count - 1) ?? 0}");

					// Operands are not type-checked here, unlike in and, or and concat.
					var operands = exprParts.SubParts.Skip(1).Select(parts => Create(parts, level + 1)!).ToArray();
					return new NotNullExpr(operands);
				}
				case "date":
				{
					// A bare date token has null SubParts and skips this check. With sub-parts,
					// more than four means more than three arguments.
					if (exprParts.SubParts != null && exprParts.SubParts.Count > 4)
						throw new Exception($"Incorrect number of arguments for the \"{exprAlias}\" expression. Expected <= 3, but was {(exprParts.SubParts?.Count - 1) ?? 0}");

					ITemplateExpression[] operands = exprParts.SubParts?.Skip(1).Select(parts => Create(parts, level + 1)!).ToArray() ?? Array.Empty<ITemplateExpression>();
					if (operands.Any(op => !op.IsString()))
						throw new Exception($"Only string operands is allowed for the \"{exprAlias}\" expression.");

					// Missing trailing arguments are padded with nulls. For example, (date
					// "today") gives operands [today, null, null], which DateExpr reads as the
					// default format and culture.
					if (operands.Length < 3)
						Array.Resize(ref operands, 3);

					return new DateExpr(operands[0], operands[1], operands[2]);
				}
				default:
				{
					// A token wrapped in double quotes is a string literal, so the token "abc"
					// becomes abc. Trim removes every leading and trailing quote character, not
					// just one on each side.
					if (exprAlias.StartsWith('\"') && exprAlias.EndsWith('\"'))
					{
						// A literal takes no arguments, so a bracketed list whose first item is a
						// quoted literal fails here.
						CheckNumOfArgs(exprParts, 0);
						return new ConstStringExpr(exprAlias.Trim('\"'));
					}
					else
						throw new NotSupportedException($"The \"{exprAlias}\" is not supported");
				}
			}
		}

		private static bool IsEmpty(ExpressionParts exprParts)
		{
			// && binds tighter than ||, so this means: null, or a blank value with no sub-parts.
			return exprParts == null || string.IsNullOrWhiteSpace(exprParts.Value) && (exprParts.SubParts == null || exprParts.SubParts.Count == 0);
		}

		private static string GetAlias(ExpressionParts exprParts)
		{
			// A bare token names itself; otherwise the alias is the first item of the bracketed
			// list.
			if (!string.IsNullOrWhiteSpace(exprParts.Value))
				return exprParts.Value;

			if (exprParts.SubParts![0].SubParts != null)
			{
				// This should never happen - it means that the expression is invalid e.g {{((((if ...))}
				throw new Exception("Incorrect expression");
			}

			return exprParts.SubParts[0].Value!;
		}

		/// <summary>
		/// Zero expected arguments means the node must have no SubParts. A positive count means the
		/// node must be a bracketed list (blank Value) of exactly expectedArgs + 1 items; for
		/// example, (eq a b) has three sub-parts and passes with expectedArgs 2.
		/// </summary>
		private static void CheckNumOfArgs(ExpressionParts exprParts, int expectedArgs)
		{
			if (expectedArgs == 0 && exprParts.SubParts != null ||
				(expectedArgs > 0 && (!string.IsNullOrWhiteSpace(exprParts.Value) || exprParts.SubParts == null || exprParts.SubParts.Count != expectedArgs + 1)))
			{
				// Parts without value are wrapped in brackets and the first item is the expression alias e.g (mybrackets arg1 arg2).
				// This means there is 1 item more than the number of args
				int actualArgs = 0;
				if (exprParts.SubParts != null)
					actualArgs = exprParts.SubParts.Count - 1;

				throw new Exception($"Incorrect number of arguments for the \"{GetAlias(exprParts)}\" expression. Expected {expectedArgs}, but was {actualArgs}");
			}
		}
	}
}
