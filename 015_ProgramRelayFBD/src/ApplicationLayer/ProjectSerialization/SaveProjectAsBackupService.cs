/*
 * Copies the opened project file into a sibling folder named from BackupFolderName and the
 * document version. For version 2.5 the folder is Backup_v2.5 next to the file; only Major and
 * Minor are used. The prompt message is written only when the adapter's IsPrompt is set, and the
 * copy itself is left to the injected service.
 */
using ProgramRelayFBD.Properties;
using Jalmenex.ExternalInterfaces;
using System;
using System.IO;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization
{
    public sealed class SaveProjectAsBackupService
    {
        internal const string BackupFolderName = "Backup_v";

        private readonly ICopyFileService _saveToFile;

        public SaveProjectAsBackupService(ICopyFileService saveToFileService)
        {
            _saveToFile = saveToFileService ?? throw new ArgumentNullException(nameof(saveToFileService));
        }

        public void SaveByVersion(Version openedDocumentVersion, String fileDocument, IMessageAdapter informationMessageAdapter)
        {
            var backupFolder = Path.Combine(
                Path.GetDirectoryName(fileDocument),
                BackupFolderName + openedDocumentVersion.Major.ToString() + "." + openedDocumentVersion.Minor.ToString()
            );

            if (informationMessageAdapter.IsPrompt)
            {
                informationMessageAdapter.WriteInformationMessage(string.Format(Resources.ProjectCopyWillSaveToBackup, backupFolder));
            }

            _saveToFile.CopyIfNotExistOrDifferentLastWriteTime(fileDocument, backupFolder);
        }
    }

}
