/*
 * Hands out a single HelpInfo created in the constructor, so every GetHelpInfo call on one
 * instance returns that same object rather than a new one.
 */
using TelneVia.LtdcX3Dashboard.Services.Interfaces;

namespace TelneVia.LtdcX3Dashboard.Services
{
    /// <summary>
    /// Provides help infos
    /// </summary>
    public class HelpService : IHelpService
    {
        protected Models.HelpInfo HelpInfo { get; private set; }

        public HelpService()
        {
            HelpInfo = new Models.HelpInfo();
        }

        /// <inheritdoc />
        public Models.HelpInfo GetHelpInfo()
        {
            return HelpInfo;
        }
    }
}
