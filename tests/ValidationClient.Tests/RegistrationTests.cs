/*
 * Checks how a registration is stored and sent. It round-trips through a JSON file in local
 * application data. With its private in-host flag forced on through reflection, it round-trips
 * through the host's settings instead. A missing or "null" file leaves the fields as they were.
 * The tests also cover the email check messages, the sets of disciplines and products, the post
 * data built for the licence server, and the cached lists of DbContext. Registrations are compared
 * property by property, so a new public property is covered automatically.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using EtoUI.Model;
using ValidationClient.UI.Models;
using Xunit;

namespace ValidationClient.Tests
{
  public class RegistrationTests
  {
    /// <summary>
    /// This is the file the missing-file test deletes or overwrites before calling Load.
    /// </summary>
    static readonly string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TelteRa", "RegInfo.json");

    static Registration Filled()
    {
      var registration = new Registration
      {
        Name = "Ann", Organization = "Org", Address1 = "1 Road", Address2 = "Flat 2", City = "Town", State = "WA",
        Zip = "12345", Zip2 = "6789", CountryId = 840, Phone = "555", Fax = "556", ProfessionId = 3,
        EmailAddress = "ann@example.com", ConfirmEmailAddress = "ann@example.com"
      };
      // These IDs are the starting sets that the duplicate test changes.
      registration.SetDiscipline(12, true);
      registration.SetProduct(15, true);
      registration.SetProduct(33, true);
      return registration;
    }

    static void AssertSameFields(Registration expected, Registration actual)
    {
      // PhoneticName and UpgradeCDKey are left out of the comparison, and every other public
      // property must match.
      foreach (var property in typeof(Registration).GetProperties().Where(p => p.Name != "PhoneticName" && p.Name != "UpgradeCDKey"))
        Assert.Equal(property.GetValue(expected), property.GetValue(actual));
    }

    [Fact]
    public void SaveThenLoadRoundTripsEveryFieldThroughTheJsonFile()
    {
      Filled().Save();
      // Load is never called here, so the test relies on the true argument to read the saved file
      // on construction.
      AssertSameFields(Filled(), new Registration(true));
    }

    [Fact]
    public void InsideTheHostSaveThenLoadRoundTripsEveryFieldThroughItsSettings()
    {
      // The flag is forced on for both the saved and the loaded object, so Save and Load take the
      // same in-host path.
      var inHost = typeof(Registration).GetProperty("_isRunningInRhinoProcess", BindingFlags.NonPublic | BindingFlags.Instance);
      var saved = Filled();
      inHost.SetValue(saved, true);
      saved.Save();
      var loaded = new Registration();
      inHost.SetValue(loaded, true);
      loaded.Load();
      AssertSameFields(Filled(), loaded);
    }

    [Theory]
    [InlineData(null)]
    [InlineData("null")]
    public void AMissingOrNullFileLeavesTheFieldsAsTheyWere(string content)
    {
      // File.Delete ignores a missing file but throws if the folder is missing, so the folder is
      // made first.
      Directory.CreateDirectory(Path.GetDirectoryName(file));
      File.Delete(file);
      // With null there is no file at all, and with "null" the file holds the JSON null literal.
      if (content != null)
        File.WriteAllText(file, content);
      var registration = Filled();
      registration.Load();
      AssertSameFields(Filled(), registration);
    }

    [Theory]
    [InlineData("", "a@example.com", "Please enter your email address")]
    [InlineData("a@example.com", null, "Please confirm your email address")]
    [InlineData("a@example.com", "b@example.com", "The email addresses you entered do not match.")]
    [InlineData("a@example.com", "A@Example.com", "")]
    public void TheEmailCheckSaysWhatIsWrong(string email, string confirm, string message)
    {
      var registration = new Registration { EmailAddress = email, ConfirmEmailAddress = confirm };
      // The check must succeed exactly when the expected message is empty.
      Assert.Equal(message == "", registration.EmailAddressesMatchAndAreNotEmpty(out var errorMessage));
      Assert.Equal(message, errorMessage);
    }

    [Fact]
    public void DisciplinesAndProductsNeverHoldDuplicates()
    {
      var registration = Filled();
      registration.SetDiscipline(12, true);
      registration.SetDiscipline(7, true);
      registration.SetDiscipline(12, false);
      registration.SetProduct(15, true);
      registration.SetProduct(99, false);
      // Traced: the filled registration has discipline 12. Setting 12 again adds no copy, 7 is
      // added, and clearing 12 leaves [7]. For products, setting 15 again adds nothing, and
      // clearing the absent 99 changes nothing, so [15, 33] stays in insertion order.
      Assert.Equal(new[] { 7 }, registration.DisciplineIds);
      Assert.Equal(new[] { 15, 33 }, registration.ProductIds);
    }

    [Theory]
    [InlineData(false, false)]
    [InlineData(true, false)]
    [InlineData(false, true)]
    public void PostDataCarriesTheRegistrationUnlessSkipped(bool calledFromZoo, bool skipRegistration)
    {
      var model = new LicenseUiModel { CalledFromZoo = calledFromZoo, SkipRegistration = skipRegistration, Registration = Filled() };
      model.License.Data.ProductLicense = "ABC-123";
      model.License.Data.RegisteredEmail = "ann@example.com";
      // An emptied Address2 must drop out of the fields, as empty values do.
      model.Registration.Address2 = "";
      var fields = model.Registration.GetPostData(model).Split('&').Select(pair => pair.Split('=')[0]).ToList();

      Assert.Contains("cdkey=ABC-123", model.Registration.GetPostData(model));
      // The @ is escaped as %40 in the post data.
      Assert.Contains("email=ann%40example.com", model.Registration.GetPostData(model));
      Assert.Equal(calledFromZoo, fields.Contains("called_from_zoo"));
      Assert.DoesNotContain("address2", fields);
      Assert.DoesNotContain("upgrade_key", fields);
      Assert.Equal(!skipRegistration, fields.Contains("name"));
      // Zip and Zip2 are joined by a hyphen, and country follows right after, only when the
      // registration is not skipped.
      Assert.Equal(!skipRegistration, model.Registration.GetPostData(model).Contains("zip=12345-6789&country=840"));
    }

    [Fact]
    public void TheFormListsAreReadOnceAndCountriesComeSortedByName()
    {
      var db = new DbContext();
      var names = db.Countries.Select(c => c.Name).ToList();
      Assert.Equal(249, names.Count);
      Assert.Equal(names.OrderBy(n => n, StringComparer.CurrentCulture), names);
      // Assert.Same shows each list is built once and then returned cached.
      Assert.Same(db.Countries, db.Countries);
      Assert.Same(db.States, db.States);
      Assert.Same(db.Professions, db.Professions);
      Assert.Same(db.Disciplines, db.Disciplines);
      Assert.Same(db.ExternalProducts, db.ExternalProducts);
      // This is the same Id that Filled uses as its CountryId.
      Assert.Equal(840, db.Countries.Single(c => c.Name == "United States").Id);
    }
  }
}
