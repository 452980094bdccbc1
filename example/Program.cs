/*
 * Runs one command against a key file through the encryption module, started as the service would
 * start it. Main removes the --dpapi-retry switch and reads what is left as a folder, a command
 * and that command's arguments. It builds an ExampleHost from the folder and the switch, and takes
 * the module from a provider over that host. It activates the module, prints RunAsync's result,
 * and always shuts the module down. The exit code is 2 for a short command line, 1 when the
 * command throws, and 0 otherwise.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Google.Play.Games.Encryption;
using Google.Play.Games.Service.Encryption;
using Jab;

namespace Example
{
    /// <summary>
    /// Starts the encryption module as the service would and runs one command through it
    /// </summary>
    public static class Program
    {
        private const string Usage = "usage: <folder> [--dpapi-retry] encrypt|decrypt <keyFile> <in> <out>\n" +
            "       <folder> [--dpapi-retry] generate-key|load-key|delete-key <keyFile>\n" +
            "       <folder> [--dpapi-retry] save-key <keyFile> <base64 key>";

        /// <summary>
        /// Entry point
        /// </summary>
        public static async Task<int> Main(string[] args)
        {
            // Removing the switch before counting lets it stand anywhere, so "dir --dpapi-retry
            // load-key k" leaves ["dir", "load-key", "k"].
            string[] words = args.Where(a => a != "--dpapi-retry").ToArray();
            // Every form in Usage needs at least a folder, a command and a key file.
            if (words.Length < 3)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }

            // Key files are written under this folder, and CreateDirectory does nothing when the
            // folder already exists.
            Directory.CreateDirectory(words[0]);
            var host = new ExampleHost(words[0], args.Contains("--dpapi-retry"));
            // The host is the only host service here, so it serves as the module's environment,
            // recorder and flags.
            var module = new ModuleServiceProvider(typeof(IEncryptionModuleServiceProvider), host)
                .GetService<IEncryptionModule>();
            // Key work done through the module waits until Activate, so it must come before
            // RunAsync.
            module.Activate();
            try
            {
                Console.WriteLine(await RunAsync(module, words[1], words.Skip(2).ToArray(), words[0]));
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                return 1;
            }
            finally
            {
                // This runs after both the success path and the error path have printed.
                module.Shutdown();
            }
        }

        private static async Task<string> RunAsync(IEncryptionModule module, string command, string[] arguments, string folder)
        {
            // Only the key-manager commands use this full path. GetEncryptor gets the bare name,
            // and the tests show it reading that name under LocalAppDataDir.
            string keyPath = Path.Combine(folder, arguments[0]);
            IEncryptionKeyManager keyManager = module.GetKeyManager();
            switch (command)
            {
                case "encrypt":
                case "decrypt":
                    IEncryptor encryptor = module.GetEncryptor(arguments[0], EncryptionManager.ReadErrorDescriptor.Metadata);
                    byte[] input = File.ReadAllBytes(arguments[1]);
                    // Encrypt adds a 12 byte nonce and a 16 byte tag, so a 100 byte input gives
                    // 128 bytes, and decrypt removes them again.
                    byte[] output = command == "encrypt" ? await encryptor.EncryptAsync(input) : await encryptor.DecryptAsync(input);
                    File.WriteAllBytes(arguments[2], output);
                    // Appending "ed" to the command gives "encrypted" or "decrypted".
                    return $"{command}ed {input.Length} bytes into {arguments[2]} ({output.Length} bytes)";
                case "generate-key":
                    return Convert.ToBase64String(await keyManager.GenerateNewEncryptionKeyAsync(keyPath));
                case "load-key":
                    var (found, keyBytes) = await keyManager.LoadEncryptionKeyAsync(keyPath);
                    return found ? $"true {Convert.ToBase64String(keyBytes)}" : "false";
                case "save-key":
                    // A string that is not valid base64 makes FromBase64String throw
                    // FormatException, and Main turns that into exit code 1.
                    await keyManager.SaveEncryptionKeyAsync(keyPath, Convert.FromBase64String(arguments[1]));
                    return "saved";
                case "delete-key":
                    return await keyManager.DeleteEncryptionKeyAsync(keyPath) ? "true" : "false";
                default:
                    // An unknown command exits with code 1, not 2, because Main catches this and
                    // prints the usage as the error message.
                    throw new ArgumentException(Usage);
            }
        }
    }
}
