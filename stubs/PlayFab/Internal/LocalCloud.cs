// Part of the PlayFab stand-in, not SDK API: the "server". Each player's account (its user data and DataVersion)
// is a JSON file in the cloud folder: GAME_CLOUD_DIR, or ~/.local/share/throwing-game/cloud. The player is the
// custom id it signs in with, so two devices signing in with the same id share the data. The file is read on every
// request, so a change made by another running game is seen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;

namespace PlayFab.Internal
{
    internal static class LocalCloud
    {
        private static string s_AccountFile;

        static LocalCloud()
        {
            // A fresh start of the game has to sign in again.
            EngineHost.Cleared += () => s_AccountFile = null;
        }

        internal static string SignedInAccount => s_AccountFile;

        internal static LoginResult SignIn(string customId, bool createAccount)
        {
            if (string.IsNullOrEmpty(customId))
            {
                throw new PlayFabException("Invalid input parameters: CustomId is required");
            }
            var folder = Folder();
            Directory.CreateDirectory(folder);
            var file = Path.Combine(folder, FileName(customId));
            var created = false;
            if (!File.Exists(file))
            {
                if (!createAccount)
                {
                    throw new PlayFabException("User not found");
                }
                Write(file, new Account { PlayFabId = NewPlayFabId(customId) });
                created = true;
            }
            var account = Read(file);
            s_AccountFile = file;
            return new LoginResult { PlayFabId = account.PlayFabId, NewlyCreated = created };
        }

        internal static GetUserDataResult GetUserData()
        {
            var account = Read(SignedInFile());
            return new GetUserDataResult { Data = account.Data, DataVersion = account.DataVersion };
        }

        internal static UpdateUserDataResult UpdateUserData(Dictionary<string, string> data, List<string> keysToRemove)
        {
            var file = SignedInFile();
            var account = Read(file);
            if (data != null)
            {
                foreach (var pair in data)
                {
                    account.Data[pair.Key] = new UserDataRecord { Value = pair.Value, LastUpdated = DateTime.UtcNow };
                }
            }
            if (keysToRemove != null)
            {
                foreach (var key in keysToRemove)
                {
                    account.Data.Remove(key);
                }
            }
            account.DataVersion++;
            Write(file, account);
            return new UpdateUserDataResult { DataVersion = account.DataVersion };
        }

        private static string SignedInFile()
        {
            if (s_AccountFile == null)
            {
                throw new PlayFabException("Must be logged in to call this method");
            }
            return s_AccountFile;
        }

        private static string Folder()
        {
            var folder = Environment.GetEnvironmentVariable("GAME_CLOUD_DIR");
            if (!string.IsNullOrEmpty(folder))
            {
                return folder;
            }
            var home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            if (string.IsNullOrEmpty(home))
            {
                home = Environment.GetEnvironmentVariable("HOME") ?? ".";
            }
            return Path.Combine(home, ".local", "share", "throwing-game", "cloud");
        }

        // The custom id with anything unsafe in a file name replaced.
        private static string FileName(string customId)
        {
            var name = new StringBuilder();
            foreach (var c in customId)
            {
                name.Append(char.IsLetterOrDigit(c) || c == '-' || c == '_' || c == '.' ? c : '_');
            }
            return name + ".json";
        }

        private static string NewPlayFabId(string customId)
        {
            var hash = SHA256.HashData(Encoding.UTF8.GetBytes(customId));
            return Convert.ToHexString(hash, 0, 8);
        }

        private static Account Read(string file)
        {
            var account = PlayFabSimpleJson.DeserializeObject<Account>(File.ReadAllText(file));
            if (account.Data == null)
            {
                account.Data = new Dictionary<string, UserDataRecord>();
            }
            return account;
        }

        // Written to a temporary file first, so a game reading at the same time never sees half a file.
        private static void Write(string file, Account account)
        {
            var temporary = file + ".tmp";
            File.WriteAllText(temporary, PlayFabSimpleJson.SerializeObject(account));
            File.Move(temporary, file, true);
        }

        private sealed class Account
        {
            public string PlayFabId;
            public uint DataVersion;
            public Dictionary<string, UserDataRecord> Data = new Dictionary<string, UserDataRecord>();
        }
    }
}
