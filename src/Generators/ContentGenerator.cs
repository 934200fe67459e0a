/*
 * Builds a renderer for one template file: it parses the file, turns each part into an expression
 * and removes config expressions. The first config expression becomes a TemplateConfig, either
 * inline YAML or a referenced file, with Inherits chains resolved and loop-checked. WriteToStream
 * then runs the remaining expressions in order through an evaluator installed on the shared
 * context. That evaluator writes string results to the stream, evaluates boolean ones only for
 * their effects, and renders include expressions recursively. The context's template-file stack is
 * used both for include loop detection and for keeping __CURRENT_DIR__ correct.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MarkupGenerator.Core.Parsers;
using MarkupGenerator.Core.TemplateExpressions;
using MarkupGenerator.Core.TemplateExpressions.Base;
using MarkupGenerator.Core.TemplateExpressions.Expressions;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;

namespace MarkupGenerator.Core.Generators
{
  internal class ContentGenerator
  {
    private readonly string _templateFilePath;
    private readonly ITemplateExpression[] _expressions;

    private ContentGenerator(string templateFilePath, IEnumerable<ITemplateExpression> expressions)
    {
      // The stored path is compared by string against include paths built with Path.Combine in the
      // loop check.
      _templateFilePath = Path.Combine(Path.GetDirectoryName(templateFilePath), Path.GetFileName(templateFilePath));
      _expressions = expressions.ToArray();
    }

    public static ContentGenerator FromTemplate(string templateFilePath, out TemplateConfig config)
    {
      if (!File.Exists(templateFilePath))
        throw new FileNotFoundException("Template file is not found.", templateFilePath);

      string rawContent = File.ReadAllText(templateFilePath);
      IEnumerable<TemplateParser.TemplatePart> parts = new TemplateParser().Parse(rawContent);

      var allExpressions = parts.Select(p => ExpressionBuilder.ToExpression(p)).ToList();

      // Only the first config expression is read, but every config expression is excluded from
      // rendering below.
      var configExpression = (ConfigExpr)allExpressions
        .FirstOrDefault(e => e is ConfigExpr);

      config = ReadTemplateConfig(configExpression, templateFilePath);

      var expressions = allExpressions.Where(e => e is not ConfigExpr);

      return new ContentGenerator(templateFilePath, expressions);
    }

    public void WriteToStream(Stream stream, IGenerationContext ctx)
    {
      Action<ITemplateExpression> originalEvaluator = ctx.Evaluator;

      string currentDir = Path.GetDirectoryName(_templateFilePath);

      ctx.Params["__CURRENT_DIR__"] = currentDir;
      ctx.TemplateFiles.Push(_templateFilePath);

      var writer = new StreamWriter(stream);
      // Every expression passes through ctx.Evaluator, so nested templates install their own
      // evaluator and restore the parent's afterwards.
      ctx.Evaluator = expression =>
      {
        if (expression.Type == ExpressionTypes.Boolean)
        {
          expression.Evaluate(ctx);
        }
        else
        {
          string result = expression.EvaluateString(ctx);

          if (expression is IncludeExpr)
          {
            // The included template writes to the same stream with its own writer, so buffered
            // text must be flushed first to keep output in order.
            writer.Flush();
            
            result = result.ApplyContextValues(ctx, Brackets.CurlyBrackets);
            
            string includeFilePath = Path.Combine(currentDir, result);

            // The stack holds the chain of templates currently rendering. Reverse lists it from
            // the outermost template inward.
            if (ctx.TemplateFiles.Contains(includeFilePath))
            {
              throw new Exception($"Loop detected while including templates: {String.Join(" --> ", ctx.TemplateFiles.Reverse())}");
            }

            // An included template's own config is read but discarded.
            var contentGenerator = ContentGenerator.FromTemplate(includeFilePath, out TemplateConfig _);
            contentGenerator.WriteToStream(stream, ctx);
          }
          else
          {
            writer.Write(result);
          }
        }
      };

      foreach (ITemplateExpression expression in _expressions)
      {
        ctx.Evaluator(expression);
      }

      writer.Flush();

      ctx.TemplateFiles.Pop();
      ctx.Evaluator = originalEvaluator;
      
      // After an include returns, __CURRENT_DIR__ is reset to the parent template's folder. At the
      // outermost level it keeps this template's value.
      if (ctx.TemplateFiles.TryPeek(out string newWorkingDir))
      {
        ctx.Params["__CURRENT_DIR__"] = Path.GetDirectoryName(newWorkingDir);
      }
    }

    /// <summary>
    /// A missing config gives an empty TemplateConfig. A referenced config path is resolved
    /// relative to the template's folder.
    /// </summary>
    private static TemplateConfig ReadTemplateConfig(ConfigExpr configExpression, string templateFilePath)
    {
      if (configExpression == null) return new(); // empty template configuration

      string rawValue = configExpression.EvaluateString(null);

      if (configExpression.IsReference)
      {
        string configFilePath = Path.Combine(Path.GetDirectoryName(templateFilePath), rawValue);

        // "Inherits" is not applicable for the referenced config
        return LoadTemplateConfig(configFilePath, new());
      }

      return ReadTemplateConfig(rawValue, templateFilePath, new());
    }

    /// <summary>
    /// Rejects blank YAML and reads camelCase keys. Dictionary paths and the Inherits path are
    /// resolved against the folder of the file this YAML came from, and the parent config is loaded
    /// and passed to ApplyBaseConfig.
    /// </summary>
    private static TemplateConfig ReadTemplateConfig(string rawConfig, string currentFilePath, List<string> processedConfigFiles)
    {
      if (String.IsNullOrWhiteSpace(rawConfig))
      {
        throw new Exception("Empty configuration is not allowed.");
      }

      string currentDir = Path.GetDirectoryName(currentFilePath);

      var deserializer = new DeserializerBuilder()
        .WithNamingConvention(CamelCaseNamingConvention.Instance)
        .Build();
      TemplateConfig templateConfig = deserializer.Deserialize<TemplateConfig>(rawConfig);

      // Translate relative file paths into absolute file paths
      if (templateConfig.Dictionaries != null)
      {
        templateConfig.Dictionaries = templateConfig.Dictionaries
          .Select(d => Path.Combine(currentDir, d))
          .ToArray();
      }

      if (!String.IsNullOrEmpty(templateConfig.Inherits))
      {
        // "Inherits" contains a relative path to the parent config
        // e.g. "../Default_Doc_Template/Default_Doc_Template.config"

        var baseTemplateConfig = LoadTemplateConfig(Path.Combine(currentDir, templateConfig.Inherits), processedConfigFiles);
        templateConfig.ApplyBaseConfig(baseTemplateConfig);
      }

      return templateConfig;
    }

    /// <summary>
    /// processedConfigFiles is shared along one inheritance chain. If A inherits B and B inherits
    /// A, the list is [A, B] when A is seen again, so this throws with "A --&gt; B".
    /// </summary>
    private static TemplateConfig LoadTemplateConfig(string configFilePath, List<string> processedConfigFiles)
    {
      if (!File.Exists(configFilePath))
      {
        throw new FileNotFoundException("Config file is not found.", configFilePath);
      }

      if (processedConfigFiles.Contains(configFilePath))
      {
        throw new Exception("Loop detected while parsing configs: " + String.Join(" --> ",  processedConfigFiles));
      }

      processedConfigFiles.Add(configFilePath);

      string content = File.ReadAllText(configFilePath);

      return ReadTemplateConfig(content, configFilePath, processedConfigFiles);
    }
  }
}
