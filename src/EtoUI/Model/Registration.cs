/*
 * Holds a user's registration details, persists them and turns them into a form-encoded post body.
 * Load and Save pick a store by whether RhinoCore.dll is loaded in the current process: inside
 * Rhino they read and write individual RhinoAppSettings strings, otherwise a JSON file under the
 * local application data folder. Discipline and product choices are kept as id lists that
 * SetDiscipline and SetProduct edit without adding duplicates. GetPostData combines license fields
 * from a LicenseUiModel with these details, leaving the personal fields out when registration is
 * skipped.
 */
using Newtonsoft.Json;
using Rhino;
using Rhino.ApplicationSettings;
using Rhino.Runtime;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Reflection;
using System.Text;
using static Rhino.PersistentSettings;

namespace EtoUI.Model
{
    public class Registration
    {
        /// <summary>
        /// These back DisciplineIds and ProductIds. The JSON branch of Load replaces them with new
        /// list objects, so callers should not hold on to a list reference across a Load.
        /// </summary>
        private List<int> disciplineIds = new();
        private List<int> productIds = new();

        /// <summary>
        /// Leaves every field at its default; JsonConvert.DeserializeObject in Load can build
        /// instances through this constructor without triggering a load.
        /// </summary>
        public Registration()
        {
        }

        /// <summary>
        /// With autoLoad true the saved data is read during construction. Load swallows errors, so
        /// a failed read leaves whatever fields had been set before the failure.
        /// </summary>
        public Registration(bool autoLoad)
        {
            if (autoLoad)
            {
                Load();
            }
        }

        public string Name { get; set; }
        public string PhoneticName { get; set; }
        public string Organization { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }

        /// <summary>
        /// This is an optional suffix to Zip. GetPostData joins the two with a hyphen when it is
        /// not blank, so Zip 12345 with Zip2 6789 is posted as 12345-6789.
        /// </summary>
        public string Zip2 { get; set; }
        public string Zip { get; set; }

        public int CountryId { get; set; }

        public string Phone { get; set; }
        public string Fax { get; set; }
        public List<int> DisciplineIds => disciplineIds;
        public int ProfessionId { get; set; }
        public List<int> ProductIds => productIds;
        public string EmailAddress { get; set; }
        public string ConfirmEmailAddress { get; set; }

        public string UpgradeCDKey { get; set; }

        /// <summary>
        /// Caches the module scan's answer; it is null until RunningInRhino first runs.
        /// </summary>
        private bool? _isRunningInRhinoProcess { get; set; }

        /// <summary>
        /// Scans the current process's loaded modules once for RhinoCore.dll, comparing names
        /// without regard to case, and caches the answer. Later calls return the cached value
        /// without rescanning.
        /// </summary>
        private bool RunningInRhino()
        {
            if (!_isRunningInRhinoProcess.HasValue)
            {
                // The flag is set before scanning, so if enumerating modules throws, later calls
                // return false and treat the process as standalone instead of scanning again.
                _isRunningInRhinoProcess = false;

                foreach (ProcessModule module in Process.GetCurrentProcess().Modules)
                {
                    if (module.ModuleName.Equals("RhinoCore.dll", StringComparison.OrdinalIgnoreCase))
                    {
                        _isRunningInRhinoProcess = true;
                        break;
                    }
                }
            }

            return _isRunningInRhinoProcess.Value;
        }

        /// <summary>
        /// Each address must parse as a MailAddress; a null or empty value makes the constructor
        /// throw and is reported as missing. On failure errorMessage holds the localized message
        /// for the first check that failed. On success it is the empty string.
        /// </summary>
        public bool EmailAddressesMatchAndAreNotEmpty(out string errorMessage)
        {
            try
            {
                _ = new MailAddress(EmailAddress);
            }
            catch
            {
                errorMessage = Rhino.UI.Localization.LocalizeString("Please enter your email address", 1);
                return false;
            }

            try
            {
                _ = new MailAddress(ConfirmEmailAddress);
            }
            catch
            {
                errorMessage = Rhino.UI.Localization.LocalizeString("Please confirm your email address", 2);
                return false;
            }

            if (EmailAddress.ToLower() != ConfirmEmailAddress.ToLower())
            {
                errorMessage = Rhino.UI.Localization.LocalizeString("The email addresses you entered do not match.", 3);
                return false;
            }

            errorMessage = "";
            return true;
        }

        /// <summary>
        /// Fills this instance from the store that matches the current process. Any exception, such
        /// as a missing JSON file, is swallowed; fields read before the failure keep their new
        /// values and the rest stay unchanged.
        /// </summary>
        public void Load()
        {
            try
            {
                if (RunningInRhino())
                {
                    Name = RhinoAppSettings.GetString("name", string.Empty);
                    EmailAddress = RhinoAppSettings.GetString("email", string.Empty);
                    ConfirmEmailAddress = RhinoAppSettings.GetString("confirmEmail", string.Empty);
                    Organization = RhinoAppSettings.GetString("company", string.Empty);
                    Address1 = RhinoAppSettings.GetString("address1", string.Empty);
                    Address2 = RhinoAppSettings.GetString("address2", string.Empty);
                    City = RhinoAppSettings.GetString("city", string.Empty);
                    Zip = RhinoAppSettings.GetString("zip", string.Empty);
                    Zip2 = RhinoAppSettings.GetString("zip2", string.Empty);
                    State = RhinoAppSettings.GetString("state", string.Empty);
                    Phone = RhinoAppSettings.GetString("phone", string.Empty);
                    Fax = RhinoAppSettings.GetString("fax", string.Empty);
                    // The country is first read as an integer and then replaced when the string
                    // form parses, because Save writes it as a string.
                    CountryId = RhinoAppSettings.GetInteger("country", 0);

                    if (int.TryParse(RhinoAppSettings.GetString("country", string.Empty), out int countryId))
                    {
                        CountryId = countryId;
                    }

                    // Ids are added through SetProduct and SetDiscipline, so existing entries stay
                    // and an id repeated in the saved text is added only once.
                    foreach (int id in GetSavedIntArray("products"))
                    {
                        SetProduct(id, true);
                    }

                    foreach (int id in GetSavedIntArray("disciplines"))
                    {
                        SetDiscipline(id, true);
                    }

                    // If the profession value is missing or not numeric, ProfessionId keeps its
                    // current value.
                    if (int.TryParse(RhinoAppSettings.GetString("profession", string.Empty), out int prof))
                    {
                        ProfessionId = prof;
                    }
                }
                else
                {
                    // If Eto.exe runs standalone, we store the data in json
                    var localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    // This is the same path Save writes to.
                    var regPath = Path.Combine(Path.Combine(localAppData, "TelteRa"), "RegInfo.json");
                    var data = Newtonsoft.Json.JsonConvert.DeserializeObject<Registration>(File.ReadAllText(regPath));

                    Name = data.Name;
                    EmailAddress = data.EmailAddress;
                    ConfirmEmailAddress = data.ConfirmEmailAddress;
                    Organization = data.Organization;
                    Address1 = data.Address1;
                    Address2 = data.Address2;
                    City = data.City;
                    Zip = data.Zip;
                    Zip2 = data.Zip2;
                    State = data.State;
                    Phone = data.Phone;
                    Fax = data.Fax;
                    CountryId = data.CountryId;
                    ProfessionId = data.ProfessionId;
                    // This branch replaces the lists outright, whereas the Rhino branch merges
                    // into the existing ones.
                    disciplineIds = data.DisciplineIds;
                    productIds = data.ProductIds;
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Parses a comma-separated setting into integers, skipping parts that do not parse;
        /// "3,12,x,7" yields 3, 12 and 7. A missing or blank setting yields an empty list.
        /// </summary>
        private static IEnumerable<int> GetSavedIntArray(string name)
        {
            var items = new List<int>();
            string saved = RhinoAppSettings.GetString(name, string.Empty);
            if (string.IsNullOrWhiteSpace(saved))
                return items;
            try
            {
                string[] parts = saved.Split(',');
                for (int index = 0; index < parts.Length; ++index)
                {
                    if (int.TryParse(parts[index], out int id))
                        items.Add(id);
                }
            }
            catch
            {
            }
            return items;
        }

        /// <summary>
        /// Writes to the same store Load reads from. Exceptions are swallowed, so the caller is not
        /// told that a save failed.
        /// </summary>
        public void Save()
        {
            try
            {
                if (RunningInRhino())
                {
                    RhinoAppSettings.SetString("name", Name);
                    // Blank email fields are not written, so an address saved earlier survives a
                    // save with empty email fields.
                    if (!string.IsNullOrWhiteSpace(EmailAddress))
                    {
                        RhinoAppSettings.SetString("email", EmailAddress);
                    }
                    if (!string.IsNullOrWhiteSpace(ConfirmEmailAddress))
                    {
                        RhinoAppSettings.SetString("confirmEmail", ConfirmEmailAddress);
                    }
                    RhinoAppSettings.SetString("company", Organization);
                    RhinoAppSettings.SetString("address1", Address1);
                    RhinoAppSettings.SetString("address2", Address2);
                    RhinoAppSettings.SetString("city", City);
                    RhinoAppSettings.SetString("zip", Zip);
                    RhinoAppSettings.SetString("zip2", Zip2);
                    RhinoAppSettings.SetString("state", State);
                    RhinoAppSettings.SetString("phone", Phone);
                    RhinoAppSettings.SetString("fax", Fax);
                    RhinoAppSettings.SetString("country", $"{CountryId}");
                    // The ids are joined with commas, so [3, 12] is stored as "3,12", the form
                    // GetSavedIntArray reads back.
                    RhinoAppSettings.SetString("products", string.Join(",", ProductIds));
                    RhinoAppSettings.SetString("disciplines", string.Join(",", DisciplineIds));
                    RhinoAppSettings.SetString("profession", ProfessionId.ToString());

                    // This call is made even when the email is blank; it returns immediately on
                    // anything but macOS.
                    SetRhinoMonitorEmailMacOs(EmailAddress);
                }
                else
                {
                    // If Eto.exe runs standalone, we store the data in json
                    var localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    var folder = Path.Combine(localAppData, "TelteRa");
                    var regPath = Path.Combine(folder, "RegInfo.json");
                    // Serializes the public properties, including both id lists, which Load then
                    // reads back from the same file.
                    var serialized = Newtonsoft.Json.JsonConvert.SerializeObject(this);

                    // Creates the folder when it is absent and does nothing when it exists, so the
                    // first save does not fail on a missing directory.
                    Directory.CreateDirectory(folder);
                    File.WriteAllText(regPath, serialized);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// On macOS only, runs the defaults command-line tool to store the email under the
        /// preference domain and key given in the arguments. The process is started but not waited
        /// on, and any error is ignored.
        /// </summary>
        private void SetRhinoMonitorEmailMacOs(string emailAddress)
        {
            try
            {
                if (!HostUtils.RunningOnOSX)
                {
                    return;
                }

                // Backslashes are escaped before quotes so the backslashes added for quotes are
                // not doubled; a"b becomes a\"b and stays one quoted argument.
                string escapedEmail = (emailAddress ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"");

                using Process p = new() { StartInfo = { FileName = "defaults", Arguments = "write com.teltera.rhinoceros.RhinoMonitor MRCrashEmailAddress \"" + escapedEmail + "\"", RedirectStandardOutput = true, UseShellExecute = false, CreateNoWindow = true } };

                p.Start();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Adds the id only when val is true and the id is absent, and removes it only when val is
        /// false and the id is present. Any other call changes nothing, so the list gains no
        /// duplicates through this method.
        /// </summary>
        public void SetDiscipline(int id, bool val)
        {
            bool contained = DisciplineIds.Contains(id);
            if (val && !contained)
            {
                DisciplineIds.Add(id);
            }
            else if (!val && contained)
            {
                DisciplineIds.Remove(id);
            }
        }

        /// <summary>
        /// Same add-or-remove rule as SetDiscipline, applied to the product id list.
        /// </summary>
        public void SetProduct(int id, bool val)
        {
            bool contained = ProductIds.Contains(id);
            if (val && !contained)
            {
                ProductIds.Add(id);
            }
            else if (!val && contained)
            {
                ProductIds.Remove(id);
            }
        }

        /// <summary>
        /// Builds a key=value&amp;key=value string with each value escaped by Uri.EscapeDataString.
        /// Each key is added once, since Dictionary.Add throws on a duplicate key.
        /// </summary>
        public string GetPostData(ValidationClient.UI.Models.LicenseUiModel licenseUiModel)
        {
            var data = new Dictionary<string, string>();

            var sb = new StringBuilder();
            data.Add("cdkey", licenseUiModel.License.Data.ProductLicense);
            data.Add("email", licenseUiModel.License.Data.RegisteredEmail);
            data.Add("user_id", Rhino.UI.Analytics.UserId.ToString());
            data.Add("upgrade_key", UpgradeCDKey);
            if (licenseUiModel.CalledFromZoo)
            {
                data.Add("called_from_zoo", "1");
            }
            data.Add("client_version", Assembly.GetExecutingAssembly().GetName().Version.ToString());
            data.Add("device_id", HostUtils.DeviceId.ToString());
            data.Add("device_name", HostUtils.DeviceName);
            data.Add("license_id", licenseUiModel.ZooClientParameters.LicenseGuid.ToString());

            // When registration is skipped, only the license, client and device entries above are
            // sent.
            if (!licenseUiModel.SkipRegistration)
            {
                data.Add("locale", AppearanceSettings.LanguageIdentifier.ToString());
                data.Add("name", Name);
                data.Add("name_pronounce", PhoneticName);
                data.Add("organization", Organization);
                data.Add("address1", Address1);
                data.Add("address2", Address2);
                data.Add("city", City);
                data.Add("state", State);
                if (!string.IsNullOrWhiteSpace(Zip2))
                {
                    data.Add("zip", Zip + "-" + Zip2);
                }
                else
                {
                    data.Add("zip", Zip);
                }
                // The invariant culture keeps the digits free of culture-specific formatting.
                data.Add("country", CountryId.ToString(CultureInfo.InvariantCulture));
                data.Add("phone", Phone);
                data.Add("fax", Fax);
                // Discipline ids go under key p and product ids under key s as comma lists; [1, 7]
                // becomes 1%2C7 after escaping.
                data.Add("p", string.Join(",", DisciplineIds));
                data.Add("profession", ProfessionId.ToString(CultureInfo.InvariantCulture));
                data.Add("s", string.Join(",", ProductIds));
            }

            foreach (string key in data.Keys)
            {
                string value = data[key];

                // A null or empty value is left out entirely rather than sent as a bare key=.
                if (string.IsNullOrEmpty(value))
                {
                    continue;
                }

                // The separator goes before every pair except the first, so no leading or trailing
                // & appears.
                if (sb.Length > 0)
                {
                    sb.Append("&");
                }
                sb.Append(key).Append("=").Append(Uri.EscapeDataString(value));
            }

            return sb.ToString();
        }
    }
}
