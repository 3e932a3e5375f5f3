using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.InfrastructureLayer.Adapters;

namespace ProgramRelayFBD.PresentationLayer.Presenters
{
    /// <summary>
    /// Свойства проекта по страницам: ввод всех страниц применяется вместе и только когда ни
    /// одна страница не сообщает об ошибке.
    /// </summary>
    public sealed class ProjectPropertiesPresenter
    {
        public ProjectPropertiesPresenter(IEnumerable<IProjectPropertyPage> pages)
        {
            Pages = (pages ?? throw new ArgumentNullException(nameof(pages))).ToList();
        }

        public IReadOnlyList<IProjectPropertyPage> Pages { get; }

        /// <summary>
        /// Returns the error of the first page that has one, and then applies nothing; null when
        /// every page was applied.
        /// </summary>
        public string Apply()
        {
            var error = Pages.Select(page => page.GetError()).FirstOrDefault(item => !string.IsNullOrEmpty(item));
            if (error != null)
                return error;

            foreach (var page in Pages)
            {
                page.OnOk();
            }
            return null;
        }
    }
}
