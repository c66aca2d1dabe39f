/*
 * Lazily builds and caches the lookup lists of countries, states, professions, disciplines and
 * external products from each model type's static generator. Each list is created on its first
 * read and the same list object is returned on later reads.
 */
using System.Collections.Generic;
using System.Linq;

namespace EtoUI.Model
{
    public class DbContext
    {
        private List<Country> countries;
        private List<State> states;
        private List<Profession> professions;
        private List<Discipline> disciplines;
        private List<ExternalProduct> externalProducts;

        public IEnumerable<Country> Countries
        {
            get
            {
                if (countries == null)
                {
                    countries = Model.Country.GetCountries().ToList();
                    // Only countries are sorted, using the element type's default comparison; the
                    // other lists keep the order their generator yields.
                    countries.Sort();
                }

                return countries;
            }
        }

        public IEnumerable<State> States => states ??= Model.State.GetStates().ToList();

        public IEnumerable<Profession> Professions => professions ??= Model.Profession.GetProfessions().ToList();

        public IEnumerable<Discipline> Disciplines => disciplines ??= Model.Discipline.GetDisciplines().ToList();

        public IEnumerable<ExternalProduct> ExternalProducts => externalProducts ??= Model.ExternalProduct.GetExternalProducts().ToList();
    }
}
