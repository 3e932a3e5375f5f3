/*
 * Builds the identity key for an autosave session from a checked directory and project info. It
 * trims the directory and the autosave name so that surrounding whitespace does not yield distinct
 * keys.
 */
using System;
using ProgramRelayFBD.ApplicationLayer.Settings.Autosave;

namespace ProgramRelayFBD.InfrastructureLayer.Details.AutosaveSettings
{
    public sealed class AutosaveSessionKeyFactory : IAutosaveSessionKeyFactory
    {
        public AutosaveSessionKey Create(
            string directory,
            AutosaveProjectInfo projectInfo)
        {
            if (string.IsNullOrWhiteSpace(directory))
            {
                throw new ArgumentException(
                    @"Value cannot be null or whitespace",
                    nameof(directory));
            }

            if (projectInfo == null)
            {
                throw new ArgumentNullException(nameof(projectInfo));
            }

            // Case is kept as given here, unlike the upper-cased text the reservation service
            // hashes.
            return new AutosaveSessionKey(
                directory.Trim(),
                projectInfo.ProjectId,
                projectInfo.HasFilePath,
                projectInfo.AutosaveName.Trim());
        }
    }
}
