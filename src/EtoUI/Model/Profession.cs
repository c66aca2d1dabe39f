/*
 * Supplies the fixed list of professions with localized names and numeric Ids, headed by a prompt
 * entry. DbContext caches it as a list.
 */
using Rhino.UI;
using System.Collections.Generic;

namespace EtoUI.Model
{
    public class Profession
    {
        public string Name { get; set; }
        public int Id { get; set; }

        public static IEnumerable<Profession> GetProfessions()
        {
            // The prompt sets no Id, so it gets the int default 0, the same value an unset
            // Registration.ProfessionId holds. Real professions use Ids 1 through 8.
            yield return new Profession { Name = Localization.LocalizeString("- Choose One -", 19) };
            yield return new Profession { Name = Localization.LocalizeString("Commercial", 64), Id = 1 };
            yield return new Profession { Name = Localization.LocalizeString("Educator", 65), Id = 2 };
            yield return new Profession { Name = Localization.LocalizeString("Student", 66), Id = 3 };
            yield return new Profession { Name = Localization.LocalizeString("Reseller", 67), Id = 4 };
            yield return new Profession { Name = Localization.LocalizeString("Software Developer", 68), Id = 5 };
            yield return new Profession { Name = Localization.LocalizeString("Hobbyist", 69), Id = 6 };
            yield return new Profession { Name = Localization.LocalizeString("Government/Military", 70), Id = 7 };
            yield return new Profession { Name = Localization.LocalizeString("Other", 71), Id = 8 };
        }
    }
}
