using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Brarovo.Common.Config;
using Brarovo.Front.Api.ObreVex.Common.Attributes;
using ZalbeTro.Domain.Configs;

namespace ZalbeTro.Services;

/// <summary>
/// Checks the screen's settings file before the program works with it.
/// </summary>
public static class SettingsServices
{
    private const string SettingsFile = "SettingsFrontBB.xml";

    /// <summary>
    /// False when Par/&lt;screen&gt;/SettingsFrontBB.xml is missing or unreadable, or when a section
    /// the file holds lacks a value of FrontConfig or leaves it blank. [IgnoreCheck] skips a value,
    /// [IgnoreValue] needs it present but may be blank. showError gets the texts for the screen,
    /// errors those for the log.
    /// </summary>
    public static bool Check(string screen, out string[] showError, out string[] errors)
    {
        var path = Path.Combine(Config.PathToPar, screen, SettingsFile);
        var shown = new List<string>();
        var logged = new List<string>();

        if (!File.Exists(path))
        {
            shown.Add($"Не найден файл настроек {SettingsFile}.");
            logged.Add($"Settings file \"{path}\" is not found.");
        }
        else
        {
            try
            {
                foreach (var name in Missing(XDocument.Load(path).Root, typeof(FrontConfig), string.Empty))
                {
                    shown.Add($"Не заполнен параметр {name} в файле настроек {SettingsFile}.");
                    logged.Add($"Settings value {name} is missing or empty in \"{path}\".");
                }
            }
            catch (Exception e)
            {
                shown.Add($"Не удается прочитать файл настроек {SettingsFile}.");
                logged.Add($"Settings file \"{path}\" is not readable: {e.Message}");
            }
        }

        showError = shown.ToArray();
        errors = logged.ToArray();
        return shown.Count == 0;
    }

    private static IEnumerable<string> Missing(XElement element, Type type, string prefix)
    {
        foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            if (property.GetCustomAttribute<IgnoreCheckAttribute>() != null)
            {
                continue;
            }

            var name = prefix + property.Name;
            var child = element.Elements().FirstOrDefault(e =>
                string.Equals(e.Name.LocalName, property.Name, StringComparison.OrdinalIgnoreCase));

            if (property.PropertyType != typeof(string) && property.PropertyType.IsClass)
            {
                foreach (var missing in child == null ? Enumerable.Empty<string>() : Missing(child, property.PropertyType, name + "."))
                {
                    yield return missing;
                }

                continue;
            }

            if (child == null || string.IsNullOrWhiteSpace(child.Value) && property.GetCustomAttribute<IgnoreValueAttribute>() == null)
            {
                yield return name;
            }
        }
    }
}
