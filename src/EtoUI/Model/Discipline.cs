/*
 * Supplies the fixed set of design disciplines offered for selection, each pairing a display name
 * localized through Rhino with a numeric Id. DbContext turns the sequence into a cached list.
 */
using Rhino.UI;
using System.Collections.Generic;

namespace EtoUI.Model
{
    public class Discipline
    {
        public string Name { get; set; }
        /// <summary>
        /// Id is the stable value to match on, since Name is localized and differs with the UI
        /// language.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// This is an iterator, so each enumeration re-runs the body, creates new objects and calls
        /// LocalizeString again. Names therefore reflect the language current at enumeration time.
        /// Entries are in alphabetical order by English name, while the Ids are not sequential, so
        /// code must look entries up by Id rather than by position in the list.
        /// </summary>
        public static IEnumerable<Discipline> GetDisciplines()
        {
            // The Ids used here cover 1 through 25 except 19, each once, and the LocalizeString
            // numbers run consecutively from 74 to 97 in list order. A new entry needs an Id not
            // already listed here.
            yield return new Discipline { Name = Localization.LocalizeString("Aircraft/Aerospace", 74), Id = 23 };
            yield return new Discipline { Name = Localization.LocalizeString("Architectural Design", 75), Id = 12 };
            yield return new Discipline { Name = Localization.LocalizeString("Art/Sculpture", 76), Id = 22 };
            yield return new Discipline { Name = Localization.LocalizeString("Automotive/Transportation Design", 77), Id = 21 };
            yield return new Discipline { Name = Localization.LocalizeString("CAM/Manufacturing", 78), Id = 11 };
            yield return new Discipline { Name = Localization.LocalizeString("Civil Engineering", 79), Id = 24 };
            yield return new Discipline { Name = Localization.LocalizeString("Dental", 80), Id = 25 };
            yield return new Discipline { Name = Localization.LocalizeString("Exhibit/Display Design", 81), Id = 14 };
            yield return new Discipline { Name = Localization.LocalizeString("FEA, CFD, Analysis", 82), Id = 8 };
            yield return new Discipline { Name = Localization.LocalizeString("Footwear Design", 83), Id = 4 };
            yield return new Discipline { Name = Localization.LocalizeString("Furniture Design", 84), Id = 20 };
            yield return new Discipline { Name = Localization.LocalizeString("Games Design", 85), Id = 18 };
            yield return new Discipline { Name = Localization.LocalizeString("Graphics/Web Design", 86), Id = 17 };
            yield return new Discipline { Name = Localization.LocalizeString("Industrial Design", 87), Id = 1 };
            yield return new Discipline { Name = Localization.LocalizeString("Jewelry Design", 88), Id = 3 };
            yield return new Discipline { Name = Localization.LocalizeString("Marine Design", 89), Id = 2 };
            yield return new Discipline { Name = Localization.LocalizeString("Mechanical Design", 90), Id = 7 };
            yield return new Discipline { Name = Localization.LocalizeString("Mold Design", 91), Id = 9 };
            yield return new Discipline { Name = Localization.LocalizeString("Multimedia", 92), Id = 15 };
            yield return new Discipline { Name = Localization.LocalizeString("Rapid Prototyping", 93), Id = 5 };
            yield return new Discipline { Name = Localization.LocalizeString("Rendering/Animation", 94), Id = 16 };
            yield return new Discipline { Name = Localization.LocalizeString("Reverse Engineering", 95), Id = 6 };
            yield return new Discipline { Name = Localization.LocalizeString("Theater/Set Design", 96), Id = 13 };
            // Last entry; yielding stops here, giving 24 disciplines in all.
            yield return new Discipline { Name = Localization.LocalizeString("Tool and Die Design", 97), Id = 10 };
        }
    }
}
