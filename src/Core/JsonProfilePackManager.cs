/*
 * Keeps an in-memory library of game profile packs loaded from JSON files and applies them to a
 * game's own config file. LoadAllPacks fills the shared static list, which FindMatchingPack
 * searches and SavePackToLibrary refreshes. ApplyPack locates the target file with
 * ResolvePackConfigPath and merges the pack's universal settings with the game's selected preset,
 * replacing placeholder values with hardware- or profile-derived ones. It then writes the result
 * in one of four formats, keeping a ".universal.bak" copy of the file. ParseConfigFile reads the
 * same formats back into flat key/value maps, and MakePortableConfigPath turns absolute paths into
 * forms ResolvePackConfigPath can expand again.
 */
using FenvaBex.Helpers;
using FenvaBex.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace FenvaBex.Core
{
    public static class JsonProfilePackManager
    {
        /// <summary>
        /// Format names are matched case-insensitively by ParseConfigFile and ApplyPack; in
        /// ApplyPack any other value falls through to the space-delimited writer.
        /// </summary>
        public static readonly string[] SupportedConfigFormats = { "SpaceDelimited", "Ini", "KeyValueEquals", "Json" };

        /// <summary>
        /// ResolveDynamicToken replaces a setting only when its whole value equals one of these
        /// placeholders; text that merely contains one is written as it is.
        /// </summary>
        public static readonly string[] DynamicTokens = {
            "{AUTO_GC_BUFFER}", "{AUTO_VRAM_POOL}", "{FPS_LIMIT}", "{MENU_FPS_LIMIT}", "{SCREEN_MODE}", "{NVIDIA_REFLEX}"
        };

        /// <summary>
        /// Shared by every method here; LoadAllPacks clears and refills it, so it holds only the
        /// packs from the most recent scan.
        /// </summary>
        private static readonly List<GameProfilePack> LoadedPacks = new List<GameProfilePack>();

        /// <summary>
        /// Used both to read and write pack files and to write JSON config files; case-insensitive
        /// property names let pack files use any casing, and output is indented.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            WriteIndented = true,
            PropertyNameCaseInsensitive = true
        };

        /// <summary>
        /// Exposes the live list rather than a copy, so a reference taken earlier sees the contents
        /// change after the next LoadAllPacks.
        /// </summary>
        public static IReadOnlyList<GameProfilePack> Packs => LoadedPacks;

        public static void LoadAllPacks()
        {
            // Clearing first makes repeated calls a full rescan rather than an append.
            LoadedPacks.Clear();
            Directory.CreateDirectory(AppSettings.PacksDirectory);
            // The starter pack is written before scanning so it is picked up in this pass.
            EnsureStarterRustPack();

            // The user pack directory comes first, so on a duplicate PackId its copy wins over the
            // one shipped beside the program.
            string[] directories = new[] { AppSettings.PacksDirectory, Path.Combine(AppContext.BaseDirectory, "Profiles") };
            foreach (string dir in directories.Where(Directory.Exists))
            {
                foreach (string file in Directory.GetFiles(dir, "*.json"))
                {
                    try
                    {
                        string json = File.ReadAllText(file);
                        var pack = JsonSerializer.Deserialize<GameProfilePack>(json, JsonOptions);
                        // Packs without an id are skipped, and a later file whose id matches an
                        // already loaded pack, ignoring case, is dropped.
                        if (pack != null && !string.IsNullOrWhiteSpace(pack.PackId) && !LoadedPacks.Any(p => p.PackId.Equals(pack.PackId, StringComparison.OrdinalIgnoreCase)))
                        {
                            // Filling in missing dictionaries lets ApplyPack iterate them without
                            // null checks.
                            pack.UniversalSettings ??= new Dictionary<string, string>();
                            pack.Presets ??= new Dictionary<string, Dictionary<string, string>>();
                            LoadedPacks.Add(pack);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A file that cannot be read or parsed is logged and skipped, so one bad
                        // pack does not stop the others from loading.
                        ExceptionHandler.LogError(ex);
                    }
                }
            }
        }

        /// <summary>
        /// An explicit pack id on the game takes priority; if it names no loaded pack, matching
        /// falls back to the executable name, and the first pack in load order wins.
        /// </summary>
        public static GameProfilePack? FindMatchingPack(GameProfile game)
        {
            if (!string.IsNullOrWhiteSpace(game.JsonPackId))
            {
                var explicitPack = LoadedPacks.FirstOrDefault(p => p.PackId.Equals(game.JsonPackId, StringComparison.OrdinalIgnoreCase));
                if (explicitPack != null) return explicitPack;
            }

            return LoadedPacks.FirstOrDefault(p => !string.IsNullOrWhiteSpace(p.MatchExecutable) && p.MatchExecutable.Equals(game.ExecutableName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// A configured relative path is expanded and, if still not rooted, anchored at the game's
        /// install directory; otherwise a file name is guessed from the format.
        /// </summary>
        public static string ResolvePackConfigPath(GameProfile game, GameProfilePack pack)
        {
            if (!string.IsNullOrWhiteSpace(pack.RelativeConfigPath))
            {
                string raw = pack.RelativeConfigPath.Trim();
                string userDocs = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                string localLow = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "AppData", "LocalLow");

                // These placeholders are the ones MakePortableConfigPath emits, so a path it
                // produced expands back to the same location here.
                string resolved = raw
                    .Replace("{DOCUMENTS}", userDocs, StringComparison.OrdinalIgnoreCase)
                    .Replace("{LOCALLOW}", localLow, StringComparison.OrdinalIgnoreCase);

                // Handles the %LOCALAPPDATA%, %APPDATA% and %USERPROFILE% forms that
                // MakePortableConfigPath also produces.
                resolved = Environment.ExpandEnvironmentVariables(resolved);

                if (Path.IsPathRooted(resolved))
                {
                    return resolved;
                }

                if (!string.IsNullOrWhiteSpace(game.InstallDirectory))
                {
                    return Path.Combine(game.InstallDirectory, resolved);
                }

                // With no install directory the relative path is returned unchanged and so
                // resolves against the process's current directory when used.
                return resolved;
            }

            // Fallback: guess the file name based on the config format
            string fileName = pack.ConfigFormat.ToLowerInvariant() switch
            {
                "ini" => "Engine.ini",
                "json" => "settings.json",
                "keyvalueequals" => "settings.cfg",
                _ => "config.cfg"
            };

            // Example: format "Ini" with an empty config directory gives the install directory
            // plus "Engine.ini".
            if (string.IsNullOrWhiteSpace(game.ConfigDirectory))
            {
                return Path.Combine(game.InstallDirectory, fileName);
            }

            return Path.Combine(game.ConfigDirectory, fileName);
        }

        /// <summary>
        /// Produces a path that travels between machines, trying the game folder first and then
        /// known per-user folders from most to least specific, ending with the user profile.
        /// </summary>
        public static string MakePortableConfigPath(string fullFilePath, string gameInstallDir)
        {
            if (string.IsNullOrWhiteSpace(fullFilePath)) return string.Empty;

            string normalized = Path.GetFullPath(fullFilePath);

            if (!string.IsNullOrWhiteSpace(gameInstallDir) && Directory.Exists(gameInstallDir))
            {
                // The trailing separator makes the prefix test match whole folder names only, so a
                // sibling folder whose name merely begins with the install folder's name is not
                // treated as inside it.
                string gamePrefix = Path.GetFullPath(gameInstallDir).TrimEnd('\\') + "\\";
                if (normalized.StartsWith(gamePrefix, StringComparison.OrdinalIgnoreCase))
                {
                    // Inside the game folder the result is relative; ResolvePackConfigPath later
                    // re-anchors it at the install directory.
                    return normalized.Substring(gamePrefix.Length);
                }
            }

            string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData).TrimEnd('\\');
            // Appending the separator also stops "...\AppData\Local" from matching
            // "...\AppData\LocalLow" paths, which reach the LocalLow check below.
            if (!string.IsNullOrWhiteSpace(localAppData) && normalized.StartsWith(localAppData + "\\", StringComparison.OrdinalIgnoreCase))
            {
                // The remainder keeps its leading separator: "<profile>\AppData\Local\Game\a.cfg"
                // becomes "%LOCALAPPDATA%\Game\a.cfg".
                return "%LOCALAPPDATA%" + normalized.Substring(localAppData.Length);
            }

            string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData).TrimEnd('\\');
            if (!string.IsNullOrWhiteSpace(appData) && normalized.StartsWith(appData + "\\", StringComparison.OrdinalIgnoreCase))
            {
                return "%APPDATA%" + normalized.Substring(appData.Length);
            }

            string userProfile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile).TrimEnd('\\');
            string localLow = Path.Combine(userProfile, "AppData", "LocalLow").TrimEnd('\\');
            if (!string.IsNullOrWhiteSpace(localLow) && normalized.StartsWith(localLow + "\\", StringComparison.OrdinalIgnoreCase))
            {
                return "{LOCALLOW}" + normalized.Substring(localLow.Length);
            }

            string documents = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments).TrimEnd('\\');
            if (!string.IsNullOrWhiteSpace(documents) && normalized.StartsWith(documents + "\\", StringComparison.OrdinalIgnoreCase))
            {
                return "{DOCUMENTS}" + normalized.Substring(documents.Length);
            }

            // Checked last because the LocalLow folder and usually the other folders lie under the
            // profile and would otherwise get this less specific form.
            if (!string.IsNullOrWhiteSpace(userProfile) && normalized.StartsWith(userProfile + "\\", StringComparison.OrdinalIgnoreCase))
            {
                return "%USERPROFILE%" + normalized.Substring(userProfile.Length);
            }

            // A path under none of these folders is returned absolute.
            return normalized;
        }

        /// <summary>
        /// Example: "  My Game: v2 " is lowercased to "my game: v2", mapped to "my_game__v2", and
        /// collapsed to "my_game_v2"; input with no usable characters yields "custom_pack".
        /// </summary>
        public static string SanitizePackId(string? raw)
        {
            if (string.IsNullOrWhiteSpace(raw)) return "custom_pack";
            // Letters, digits, underscores and hyphens are kept; every other character becomes an
            // underscore, and leading or trailing underscores are trimmed.
            string id = new string(raw.Trim().ToLowerInvariant().Select(c => char.IsLetterOrDigit(c) || c == '_' || c == '-' ? c : '_').ToArray()).Trim('_');
            while (id.Contains("__")) id = id.Replace("__", "_");
            return string.IsNullOrWhiteSpace(id) ? "custom_pack" : id;
        }

        public static string SerializePack(GameProfilePack pack) => JsonSerializer.Serialize(pack, JsonOptions);

        /// <summary>
        /// A deep copy made by a serialize and deserialize round trip, so edits to the clone never
        /// reach the source pack's dictionaries.
        /// </summary>
        public static GameProfilePack ClonePack(GameProfilePack source)
        {
            var clone = JsonSerializer.Deserialize<GameProfilePack>(SerializePack(source), JsonOptions) ?? new GameProfilePack();
            clone.UniversalSettings ??= new Dictionary<string, string>();
            clone.Presets ??= new Dictionary<string, Dictionary<string, string>>();
            return clone;
        }

        /// <summary>
        /// Reads one pack and fills in defaults for id, format and INI section without adding it to
        /// the loaded library; a missing file or a literal JSON null throws.
        /// </summary>
        public static GameProfilePack LoadPackFromFile(string filePath)
        {
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException("JSON profile pack file not found.", filePath);
            }

            string json = File.ReadAllText(filePath);
            var pack = JsonSerializer.Deserialize<GameProfilePack>(json, JsonOptions) ?? throw new InvalidDataException("The selected file is not a valid Quabetro JSON profile pack.");

            pack.UniversalSettings ??= new Dictionary<string, string>();
            pack.Presets ??= new Dictionary<string, Dictionary<string, string>>();

            if (string.IsNullOrWhiteSpace(pack.PackId))
                pack.PackId = SanitizePackId(Path.GetFileNameWithoutExtension(filePath));

            if (string.IsNullOrWhiteSpace(pack.ConfigFormat))
                pack.ConfigFormat = "SpaceDelimited";

            if (string.IsNullOrWhiteSpace(pack.IniSection))
                pack.IniSection = "SystemSettings";

            return pack;
        }

        /// <summary>
        /// Sets the pack's id (sanitized, from the game name when empty), overwrites any library
        /// file of that id, and rescans so Packs includes the saved version.
        /// </summary>
        public static string SavePackToLibrary(GameProfilePack pack)
        {
            Directory.CreateDirectory(AppSettings.PacksDirectory);
            pack.PackId = SanitizePackId(string.IsNullOrWhiteSpace(pack.PackId) ? pack.GameName : pack.PackId);
            string filePath = Path.Combine(AppSettings.PacksDirectory, pack.PackId + ".json");
            File.WriteAllText(filePath, SerializePack(pack));
            // Because the user directory is scanned first, the saved pack replaces a same-id pack
            // shipped in the Profiles folder.
            LoadAllPacks();
            return filePath;
        }

        /// <summary>
        /// Writes the pack as given, without sanitizing its id or touching the loaded library.
        /// </summary>
        public static void ExportPackToFile(GameProfilePack pack, string filePath)
        {
            string? dir = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(dir))
            {
                Directory.CreateDirectory(dir);
            }
            File.WriteAllText(filePath, SerializePack(pack));
        }

        /// <summary>
        /// Returns each distinct section name once, in file order, keeping the first spelling when
        /// names differ only by case; a missing file gives an empty list.
        /// </summary>
        public static List<string> ReadIniSections(string filePath)
        {
            var sections = new List<string>();
            if (!File.Exists(filePath)) return sections;
            foreach (string raw in File.ReadAllLines(filePath))
            {
                string line = raw.Trim();
                // The length test excludes an empty "[]" header.
                if (line.Length > 2 && line.StartsWith("[") && line.EndsWith("]"))
                {
                    string name = line[1..^1].Trim();
                    if (!string.IsNullOrWhiteSpace(name) && !sections.Any(s => s.Equals(name, StringComparison.OrdinalIgnoreCase)))
                        sections.Add(name);
                }
            }
            return sections;
        }

        /// <summary>
        /// Reads a config file into a case-insensitive flat map using the same key conventions
        /// ApplyPack writes with; a missing file gives an empty map.
        /// </summary>
        public static Dictionary<string, string> ParseConfigFile(string filePath, string configFormat, string defaultIniSection)
        {
            var output = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (!File.Exists(filePath)) return output;

            string extension = Path.GetExtension(filePath);
            // JSON is chosen either by format name or by a ".json" extension, whichever format the
            // pack states.
            if (configFormat.Equals("Json", StringComparison.OrdinalIgnoreCase) || extension.Equals(".json", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    using var doc = JsonDocument.Parse(File.ReadAllText(filePath));
                    // Nested properties become dotted keys: {"a":{"b":1}} yields "a.b" = "1".
                    FlattenJsonElement(doc.RootElement, string.Empty, output);
                }
                catch (Exception ex)
                {
                    // A file that fails to parse is logged and yields an empty map rather than an
                    // exception.
                    ExceptionHandler.LogError(ex);
                }
                return output;
            }

            string[] lines = File.ReadAllLines(filePath);
            if (configFormat.Equals("Ini", StringComparison.OrdinalIgnoreCase))
            {
                string current = string.Empty;
                // Brackets are trimmed so the default section can be given as "Audio" or
                // "[Audio]".
                string defaultSection = (defaultIniSection ?? string.Empty).Trim().Trim('[', ']');
                foreach (string raw in lines)
                {
                    string line = raw.Trim();
                    if (string.IsNullOrWhiteSpace(line) || line.StartsWith(";") || line.StartsWith("#") || line.StartsWith("//")) continue;
                    if (line.Length > 2 && line.StartsWith("[") && line.EndsWith("]"))
                    {
                        current = line[1..^1].Trim();
                        continue;
                    }
                    int eq = line.IndexOf('=');
                    // Lines without '=' or starting with it are skipped.
                    if (eq <= 0) continue;
                    string key = line[..eq].Trim();
                    string value = line[(eq + 1)..].Trim().Trim('"');
                    if (string.IsNullOrWhiteSpace(key)) continue;
                    // This one key in this one section is never read back.
                    if (current.Equals("Core.System", StringComparison.OrdinalIgnoreCase) && key.Equals("Paths", StringComparison.OrdinalIgnoreCase))
                        continue;

                    // Keys outside the default section carry a "[Section]" prefix, which ApplyPack
                    // splits again when writing: key "Volume" under "[Audio]" becomes
                    // "[Audio]Volume" unless Audio is the default; keys before any header stay
                    // bare.
                    string storedKey = (!string.IsNullOrWhiteSpace(current) && !current.Equals(defaultSection, StringComparison.OrdinalIgnoreCase))
                        ? $"[{current}]{key}"
                        : key;
                    // A repeated key overwrites the earlier value, so the last occurrence wins.
                    output[storedKey] = value;
                }
                return output;
            }

            foreach (string raw in lines)
            {
                string line = raw.Trim();
                if (string.IsNullOrWhiteSpace(line) || line.StartsWith("//") || line.StartsWith("#") || line.StartsWith(";")) continue;
                // Lines starting with "bind " skip the '=' branch even if they contain one and are
                // split on whitespace instead.
                if (line.Contains('=') && !line.StartsWith("bind ", StringComparison.OrdinalIgnoreCase))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0)
                    {
                        string key = line[..eq].Trim();
                        string value = line[(eq + 1)..].Trim().Trim('"');
                        if (!string.IsNullOrWhiteSpace(key)) output[key] = value;
                        continue;
                    }
                }
                // Splits at the first run of spaces or tabs: fps.limit "144" gives key "fps.limit"
                // and value 144 with quotes removed; a line with only one word is ignored.
                string[] parts = line.Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 2)
                {
                    string key = parts[0].Trim();
                    string value = parts[1].Trim().Trim('"');
                    if (!string.IsNullOrWhiteSpace(key)) output[key] = value;
                }
            }

            return output;
        }

        /// <summary>
        /// Only scalar leaves are recorded; arrays and nulls are skipped, and a scalar root has no
        /// key to store under.
        /// </summary>
        private static void FlattenJsonElement(JsonElement element, string prefix, Dictionary<string, string> output)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    foreach (var prop in element.EnumerateObject())
                    {
                        string next = string.IsNullOrEmpty(prefix) ? prop.Name : prefix + "." + prop.Name;
                        FlattenJsonElement(prop.Value, next, output);
                    }
                    break;
                case JsonValueKind.String:
                case JsonValueKind.Number:
                case JsonValueKind.True:
                case JsonValueKind.False:
                    if (!string.IsNullOrEmpty(prefix)) output[prefix] = element.ToString();
                    break;
            }
        }

        public static void ApplyPack(GameProfile game, GameProfilePack pack)
        {
            // Settings are resolved and merged before the format is checked, so every writer
            // receives the same final map.
            string path = ResolvePackConfigPath(game, pack);

            var resolvedUpdates = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Universal settings go in first so preset values for the same key, compared ignoring
            // case, override them.
            foreach (var setting in pack.UniversalSettings)
            {
                string? resolvedValue = ResolveDynamicToken(setting.Value, game);
                // A placeholder resolving to null drops that key; if the key also appears in the
                // preset with a null result, the universal value stays.
                if (resolvedValue != null)
                {
                    resolvedUpdates[setting.Key] = resolvedValue;
                }
            }

            // Preset names are looked up with the dictionary's own comparer; packs built by the
            // JSON deserializer use the default case-sensitive one, so the selected preset must
            // match exactly.
            if (pack.Presets.TryGetValue(game.SelectedPreset, out var presetSettings))
            {
                foreach (var setting in presetSettings)
                {
                    string? resolvedValue = ResolveDynamicToken(setting.Value, game);
                    if (resolvedValue != null)
                    {
                        resolvedUpdates[setting.Key] = resolvedValue;
                    }
                }
            }

            if (pack.ConfigFormat.Equals("Ini", StringComparison.OrdinalIgnoreCase))
            {
                // Keys without a section prefix go to the pack's section, or "SystemSettings" when
                // none is set.
                string defaultSection = string.IsNullOrWhiteSpace(pack.IniSection) ? "SystemSettings" : pack.IniSection;
                var sectionedSettings = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
                foreach (var kvp in resolvedUpdates)
                {
                    string section = defaultSection;
                    string key = kvp.Key;
                    if (key.StartsWith("["))
                    {
                        int closeBracket = key.IndexOf(']');
                        // Requires a non-empty name inside the brackets and a non-empty key after
                        // them; "[Audio]Volume" splits into section Audio and key Volume, while
                        // "[]X" or "[Audio]" stay whole in the default section.
                        if (closeBracket > 1 && closeBracket < key.Length - 1)
                        {
                            section = key.Substring(1, closeBracket - 1).Trim();
                            key = key.Substring(closeBracket + 1).Trim();
                        }
                    }
                    if (!sectionedSettings.TryGetValue(section, out var dict))
                    {
                        dict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        sectionedSettings[section] = dict;
                    }
                    dict[key] = kvp.Value;
                }

                // Each section's map is handed to the shared INI merge in a single call.
                UnrealEngineModule.MergeIniSections(path, sectionedSettings);
                return;
            }

            if (pack.ConfigFormat.Equals("KeyValueEquals", StringComparison.OrdinalIgnoreCase))
            {
                ApplyKeyValueEqualsConfig(path, resolvedUpdates);
                return;
            }

            // Unlike ParseConfigFile, this choice looks only at the format name, not the file
            // extension.
            if (pack.ConfigFormat.Equals("Json", StringComparison.OrdinalIgnoreCase))
            {
                ApplyJsonConfig(path, resolvedUpdates);
                return;
            }

            // Any format not matched above, including "SpaceDelimited", is written in the
            // space-delimited form.
            ApplySpaceDelimitedConfig(path, resolvedUpdates);
        }

        /// <summary>
        /// The backup is made only when none exists, so it holds the file as it was before the
        /// first apply. A file whose root is not an object is replaced by a new object, and so is
        /// one that fails to parse when its backup was just made; only the backup keeps its old
        /// content. With an earlier backup, the parse error is thrown and the file is left as it is.
        /// </summary>
        private static void ApplyJsonConfig(string filePath, Dictionary<string, string> updates)
        {
            JsonObject rootObject;
            if (File.Exists(filePath))
            {
                string backupPath = filePath + ".universal.bak";
                bool backupIsNew = !File.Exists(backupPath);
                if (backupIsNew)
                {
                    File.Copy(filePath, backupPath, false);
                }

                try
                {
                    // A root that parses but is not an object (an array, for instance) is replaced
                    // by an empty object.
                    rootObject = (JsonNode.Parse(File.ReadAllText(filePath)) as JsonObject) ?? new JsonObject();
                }
                catch when (backupIsNew)
                {
                    rootObject = new JsonObject();
                }
            }
            else
            {
                rootObject = new JsonObject();
            }

            foreach (var kvp in updates)
            {
                // Dotted keys become nested objects and empty segments are dropped, so "a..b" is
                // treated like "a.b" and a key of only dots is skipped.
                string[] keys = kvp.Key.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                if (keys.Length == 0) continue;

                JsonObject currentObj = rootObject;
                for (int i = 0; i < keys.Length - 1; i++)
                {
                    // Existing property spelling is reused, so "graphics.quality" updates an
                    // existing "Graphics" object instead of adding a second, differently cased
                    // one.
                    string existingKey = FindExistingJsonKey(currentObj, keys[i]) ?? keys[i];
                    // A missing intermediate, or one holding a non-object value, is replaced by a
                    // new empty object.
                    if (currentObj[existingKey] is not JsonObject nestedObj)
                    {
                        nestedObj = new JsonObject();
                        currentObj[existingKey] = nestedObj;
                    }
                    currentObj = nestedObj;
                }

                string lastKeyName = FindExistingJsonKey(currentObj, keys[keys.Length - 1]) ?? keys[keys.Length - 1];
                // The previous value at the key guides the type of the new one.
                currentObj[lastKeyName] = CreateTypedJsonValue(kvp.Value, currentObj[lastKeyName]);
            }

            string? dirPath = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }

            // The whole document is rewritten with the shared indented options; properties not
            // named in the updates keep their values.
            File.WriteAllText(filePath, rootObject.ToJsonString(JsonOptions));
        }

        /// <summary>
        /// Returns the stored spelling of a property matching the key ignoring case, or null when
        /// none does.
        /// </summary>
        private static string? FindExistingJsonKey(JsonObject obj, string targetKey)
        {
            foreach (var kvp in obj)
            {
                if (kvp.Key.Equals(targetKey, StringComparison.OrdinalIgnoreCase))
                {
                    return kvp.Key;
                }
            }
            return null;
        }

        /// <summary>
        /// Keeps an existing value's JSON type where the new text converts to it, and otherwise
        /// infers a type from the text.
        /// </summary>
        private static JsonNode CreateTypedJsonValue(string rawValue, JsonNode? existingNode)
        {
            if (existingNode is JsonValue val)
            {
                var element = val.GetValue<JsonElement>();
                if (element.ValueKind == JsonValueKind.True || element.ValueKind == JsonValueKind.False)
                {
                    // bool.TryParse accepts "true" and "false" in any case; "1" and "0" are also
                    // mapped onto an existing boolean.
                    if (bool.TryParse(rawValue, out bool b)) return JsonValue.Create(b)!;
                    if (rawValue == "1") return JsonValue.Create(true)!;
                    if (rawValue == "0") return JsonValue.Create(false)!;
                }
                else if (element.ValueKind == JsonValueKind.Number)
                {
                    // Integers are tried before floating point, so existing 60 with "144" stays an
                    // integer 144, while "59.94" becomes a double.
                    if (long.TryParse(rawValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out long l)) return JsonValue.Create(l)!;
                    if (double.TryParse(rawValue, NumberStyles.Float, CultureInfo.InvariantCulture, out double d)) return JsonValue.Create(d)!;
                }
                else if (element.ValueKind == JsonValueKind.String)
                {
                    // An existing string stays a string even when the text looks numeric: "60"
                    // replaced by "144" is written as "144" with quotes.
                    return JsonValue.Create(rawValue)!;
                }
            }

            // Reached with no previous value, or when conversion to the previous type failed; an
            // existing true given "2" becomes the number 2.
            if (bool.TryParse(rawValue, out bool bVal)) return JsonValue.Create(bVal)!;
            if (long.TryParse(rawValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out long lVal)) return JsonValue.Create(lVal)!;
            if (double.TryParse(rawValue, NumberStyles.Float, CultureInfo.InvariantCulture, out double dVal)) return JsonValue.Create(dVal)!;

            // Anything not boolean or numeric is stored as a string.
            return JsonValue.Create(rawValue)!;
        }

        /// <summary>
        /// Updates key=value lines in place, keeping file order and every other line, and appends
        /// keys the file does not yet contain.
        /// </summary>
        private static void ApplyKeyValueEqualsConfig(string filePath, Dictionary<string, string> updates)
        {
            List<string> allLines = File.Exists(filePath) ? File.ReadAllLines(filePath).ToList() : new List<string>();
            // The backup is overwritten on every apply, so it holds the file as it was just before
            // this call.
            if (File.Exists(filePath)) File.Copy(filePath, filePath + ".universal.bak", true);

            // Copied so entries can be removed as they are matched without changing the caller's
            // map.
            var pending = new Dictionary<string, string>(updates, StringComparer.OrdinalIgnoreCase);

            for (int i = 0; i < allLines.Count; i++)
            {
                string line = allLines[i].Trim();
                int eq = line.IndexOf('=');
                // Comment lines and lines without a key before '=' are left untouched.
                if (eq <= 0 || line.StartsWith(";") || line.StartsWith("#") || line.StartsWith("//")) continue;
                string currentKey = line[..eq].Trim();
                if (pending.TryGetValue(currentKey, out string? value))
                {
                    // The key keeps the file's spelling and spacing around '=' is dropped: "Volume
                    // = 5" with update volume=8 becomes "Volume=8".
                    allLines[i] = currentKey + "=" + value;
                    // Removing the key means only its first occurrence is rewritten; later
                    // duplicate lines keep their old values.
                    pending.Remove(currentKey);
                }
            }

            // Keys not found in the file are appended at the end.
            foreach (var kvp in pending) allLines.Add(kvp.Key + "=" + kvp.Value);

            string? dirPath = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }
            File.WriteAllLines(filePath, allLines);
        }

        /// <summary>
        /// Only an exact whole-value match is replaced; every other value is returned unchanged.
        /// </summary>
        private static string? ResolveDynamicToken(string rawValue, GameProfile game)
        {
            return rawValue switch
            {
                "{AUTO_GC_BUFFER}" => HardwareDetector.GetTotalMemoryInGB() >= 24.0 ? "4096" : (HardwareDetector.GetTotalMemoryInGB() >= 12.0 ? "2048" : "1024"),
                "{AUTO_VRAM_POOL}" => UnrealEngineModule.CalculateTexturePoolSizeMb(HardwareDetector.GetGpuVramInGB()).ToString(CultureInfo.InvariantCulture),
                "{FPS_LIMIT}" => game.FpsLimit.ToString(CultureInfo.InvariantCulture),
                "{MENU_FPS_LIMIT}" => game.MenuFpsLimit.ToString(CultureInfo.InvariantCulture),
                "{SCREEN_MODE}" => game.ScreenMode.ToString(CultureInfo.InvariantCulture),
                "{NVIDIA_REFLEX}" => Optimizer.IsNvidiaGpu(HardwareDetector.GetGpuName()) ? "2" : null,
                _ => rawValue
            };
        }

        /// <summary>
        /// Rebuilds the whole file from the merged map, so only lines that split into a key and a
        /// value are written back.
        /// </summary>
        private static void ApplySpaceDelimitedConfig(string filePath, Dictionary<string, string> updates)
        {
            var current = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (File.Exists(filePath))
            {
                // The backup is replaced on each apply, as in the key=value writer.
                File.Copy(filePath, filePath + ".universal.bak", true);
                foreach (string line in File.ReadAllLines(filePath))
                {
                    if (string.IsNullOrWhiteSpace(line) || line.StartsWith("//")) continue;
                    // Splits on the first single space; lines with no space, and comment lines
                    // starting with "//", are not carried over.
                    string[] parts = line.Split(new[] { ' ' }, 2);
                    if (parts.Length == 2) current[parts[0].Trim()] = parts[1].Trim().Trim('\"');
                }
            }

            // Updates overwrite existing values for keys matched ignoring case, and new keys are
            // added.
            foreach (var kvp in updates) current[kvp.Key] = kvp.Value;

            string? dirPath = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }

            using StreamWriter writer = new StreamWriter(filePath);
            // Each entry is written as key "value"; the writer is disposed, and its content
            // flushed, when the method returns.
            foreach (var kvp in current) writer.WriteLine($"{kvp.Key} \"{kvp.Value}\"");
        }

        /// <summary>
        /// Writes a starter pack into the user pack directory only when its file is missing, so
        /// edits to an existing copy are never overwritten.
        /// </summary>
        private static void EnsureStarterRustPack()
        {
            string rustPath = Path.Combine(AppSettings.PacksDirectory, "rust.json");
            if (File.Exists(rustPath)) return;

            // Several values are placeholders resolved at apply time; the four presets differ only
            // in quality values, and selecting one overrides the universal entries with the same
            // keys.
            var rust = new GameProfilePack
            {
                PackId = "rust",
                GameName = "Rust",
                MatchExecutable = "RustClient.exe",
                ConfigFormat = "SpaceDelimited",
                RelativeConfigPath = Path.Combine("cfg", "client.cfg"),
                UniversalSettings = new Dictionary<string, string>
                {
                    ["graphics.vsync"] = "False",
                    ["client.headbob"] = "False",
                    ["effects.sharpen"] = "False",
                    ["effects.motionblur"] = "False",
                    ["effects.antialiasing"] = "0",
                    ["effects.maxgibs"] = "0",
                    ["global.showblood"] = "True",
                    ["gc.buffer"] = "{AUTO_GC_BUFFER}",
                    ["gc.incremental_milliseconds"] = "1",
                    ["graphics.screenmode"] = "{SCREEN_MODE}",
                    ["fps.limit"] = "{FPS_LIMIT}",
                    ["fps.limitinmenu"] = "{MENU_FPS_LIMIT}",
                    ["graphics.reflex"] = "{NVIDIA_REFLEX}"
                },
                Presets = new Dictionary<string, Dictionary<string, string>>
                {
                    ["Competitive (Max FPS)"] = new Dictionary<string, string>
                    {
                        ["graphics.drawdistance"] = "500",
                        ["graphics.lodbias"] = "1",
                        ["graphics.af"] = "1",
                        ["graphics.shadowquality"] = "0",
                        ["graphicssettings.shadowcascades"] = "0",
                        ["tree.meshes"] = "0",
                        ["effects.ao"] = "False",
                        ["grass.quality"] = "0",
                        ["particle.quality"] = "0",
                        ["water.quality"] = "0",
                        ["water.reflections"] = "0"
                    },
                    ["Balanced (Good Performance & Looks)"] = new Dictionary<string, string>
                    {
                        ["graphics.drawdistance"] = "1000",
                        ["graphics.lodbias"] = "1.5",
                        ["graphics.af"] = "2",
                        ["graphics.shadowquality"] = "1",
                        ["graphicssettings.shadowcascades"] = "1",
                        ["tree.meshes"] = "30",
                        ["effects.ao"] = "True",
                        ["grass.quality"] = "25",
                        ["particle.quality"] = "25",
                        ["water.quality"] = "1",
                        ["water.reflections"] = "1"
                    },
                    ["Recommended (Optimized)"] = new Dictionary<string, string>
                    {
                        ["graphics.drawdistance"] = "1500",
                        ["graphics.lodbias"] = "2.0",
                        ["graphics.af"] = "4",
                        ["graphics.shadowquality"] = "1",
                        ["graphicssettings.shadowcascades"] = "1",
                        ["tree.meshes"] = "50",
                        ["effects.ao"] = "True",
                        ["grass.quality"] = "50",
                        ["particle.quality"] = "50",
                        ["water.quality"] = "1",
                        ["water.reflections"] = "1"
                    },
                    ["Ultra (Maximum Visuals)"] = new Dictionary<string, string>
                    {
                        ["graphics.drawdistance"] = "2500",
                        ["graphics.lodbias"] = "5",
                        ["graphics.af"] = "16",
                        ["graphics.shadowquality"] = "3",
                        ["graphicssettings.shadowcascades"] = "2",
                        ["graphics.impostorshadows"] = "True",
                        ["effects.antialiasing"] = "2",
                        ["tree.meshes"] = "100",
                        ["effects.ao"] = "True",
                        ["grass.quality"] = "100",
                        ["particle.quality"] = "100",
                        ["water.quality"] = "2",
                        ["water.reflections"] = "2"
                    }
                }
            };

            // Uses the shared options, so the file reads back through LoadAllPacks like any user
            // pack.
            File.WriteAllText(rustPath, JsonSerializer.Serialize(rust, JsonOptions));
        }
    }
}
