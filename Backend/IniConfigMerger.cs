/*
 * Merges a newly shipped INI file into a user's INI file so that existing user values survive and
 * only missing sections and keys are added. MergeConfigs can first copy the user file to a backup.
 * It then parses both files into case-insensitive section-to-key-to-value dictionaries, adds the
 * entries missing from the user dictionary, and rewrites the user file in place. Comments and any
 * line matching neither pattern are not kept, so they vanish from the rewritten file.
 */
using System;
using System.Text.RegularExpressions;
using System.Linq;
using System.IO;
using System.Text;
using System.Collections.Generic;

public class IniConfigMerger
{
    // INI 文件解析正则表达式
    private readonly Regex _sectionRegex = new Regex(@"^\[(.*)\]$");
    /// <summary>
    /// The key group excludes '=', so the split happens at the first '=': for "a=b=c" the key is
    /// "a" and the value is "b=c". A line starting with '=' does not match and is dropped.
    /// </summary>
    private readonly Regex _keyValueRegex = new Regex(@"^([^=]+)=(.*)$");

    /// <summary>主合并方法</summary>
    public void MergeConfigs(string userConfigPath, string newConfigPath, string backupPath = null)
    {
        // 备份原配置文件
        if (!string.IsNullOrEmpty(backupPath))
        {
            // The third argument makes the copy overwrite an existing backup file.
            File.Copy(userConfigPath, backupPath, true);
        }

        // 解析新旧配置文件
        var userConfig = ParseIniFile(userConfigPath);
        var newConfig = ParseIniFile(newConfigPath);
        // 合并配置（只添加新项）
        MergeConfigs(userConfig, newConfig);

        SaveToFile(userConfigPath, userConfig);
    }

    // 解析 INI 文件
    private Dictionary<string, Dictionary<string, string>> ParseIniFile(string filePath)
    {
        var config = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        // Lines before the first section go into the unnamed section "", which is saved back
        // first and without a header.
        string currentSection = "";

        // 初始化全局配置块
        config[currentSection] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        foreach (var line in File.ReadAllLines(filePath, Encoding.UTF8))
        {
            var trimmedLine = line.Trim();

            // 检查段落
            var sectionMatch = _sectionRegex.Match(trimmedLine);
            if (sectionMatch.Success)
            {
                currentSection = sectionMatch.Groups[1].Value;
                // A repeated section header reopens the existing dictionary, so keys listed under
                // it again are merged rather than reset.
                if (!config.ContainsKey(currentSection))
                {
                    config[currentSection] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                }
                continue;
            }

            // 检查键值对
            var keyValueMatch = _keyValueRegex.Match(trimmedLine);
            // A key repeated within the same section keeps the last value seen, because the
            // assignment below overwrites.
            if (keyValueMatch.Success)
            {
                string key = keyValueMatch.Groups[1].Value.Trim();
                string value = keyValueMatch.Groups[2].Value.Trim();

                // 更新或添加键值对
                config[currentSection][key] = value;
            }
        }
        return config;
    }

    // 合并配置（保留旧值，只添加新项）
    private void MergeConfigs(
        Dictionary<string, Dictionary<string, string>> target,
        Dictionary<string, Dictionary<string, string>> source)
    {
        foreach (var sectionPair in source)
        {
            // 不存在的段直接添加
            if (!target.ContainsKey(sectionPair.Key))
            {
                // The section is copied with the same case-insensitive comparer, so later
                // additions to the target leave the source untouched.
                target[sectionPair.Key] = new Dictionary<string, string>(
                    sectionPair.Value, StringComparer.OrdinalIgnoreCase);
                continue;
            }

            // 遍历设置项
            foreach (var settingPair in sectionPair.Value)
            {
                // 添加不存在的设置项（保留已有值）
                if (!target[sectionPair.Key].ContainsKey(settingPair.Key))
                {
                    target[sectionPair.Key][settingPair.Key] = settingPair.Value;
                }
            }
        }
    }

    // 保存配置到文件
    private void SaveToFile(string filePath, Dictionary<string, Dictionary<string, string>> configData)
    {
        using (var writer = new StreamWriter(filePath, false, Encoding.UTF8))
        {
            // 先写入全局配置（无段落）
            if (configData.TryGetValue("", out var globalSettings))
            {
                foreach (var setting in globalSettings)
                {
                    writer.WriteLine($"{setting.Key}={setting.Value}");
                }
                // ParseIniFile always creates the unnamed section, so this blank line is written
                // even when that section has no keys.
                writer.WriteLine();  // 添加空行分隔
            }

            // 写入各配置段落
            foreach (var section in configData.Where(s => s.Key != ""))
            {
                writer.WriteLine($"[{section.Key}]");
                foreach (var setting in section.Value)
                {
                    writer.WriteLine($"{setting.Key}={setting.Value}");
                }
                writer.WriteLine();  // 添加空行分隔
            }
        }
    }
}
