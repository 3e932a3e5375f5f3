/*
 * Sets up the status-panel indicators from a device description. It sets each progress maximum
 * from the architecture and shows or hides the panels the device supports. Stack visibility
 * follows a non-negative stack depth, and the variable and function-block maxima are set every
 * time. Each storage entry sets the maximum for its type. The retain, system and visualization
 * panels are shown only if an entry of that type exists, while ROM and RAM panel visibility is not
 * touched here.
 */
#nullable enable

using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    internal sealed class InitializeIndicatorsService : IInitializeIndicatorsService
    {
        public void InitializeByDeviceDescription(
            DeviceDescription description, IStatusPanelIndicatorsPresenter presenter)
        {
            Architecture architecture = description.Architecture;

            // A depth of -1 hides the panel and leaves its maximum unset, while 0 shows it with a
            // maximum of 0.
            bool isStackVisible = architecture.StackDepth >= 0;
            if (isStackVisible)
            {
                presenter.SetMaxValueProgress(TypeStatusPanel.Stack, architecture.StackDepth);
            }

            presenter.ChangeStatusPanelVisibility(TypeStatusPanel.Stack, VisibledStatusPanel.Stack, isStackVisible);
            presenter.SetMaxValueProgress(TypeStatusPanel.Variable, architecture.MaxCountVariable);
            presenter.SetMaxValueProgress(TypeStatusPanel.FunctionalBlock, architecture.MaxCountFB);

            // All start false, so a panel whose storage type is absent from the list is hidden
            // rather than left as it was.
            bool isRetainVisible = false, isSystemRetainVisible = false, isSystemRamVisible = false,
                isVisualizationRamVisible = false, isVisualizationRomVisible = false, isRomResourcesVisualizationVisible = false;

            foreach (var storageDescription in architecture.StorageDescriptions)
            {
                // Storage types without a case are ignored; a type listed twice has its maximum
                // set twice, the later entry last.
                switch (storageDescription.StorageType)
                {
                    case StorageType.Rom:
                        presenter.SetMaxValueProgress(TypeStatusPanel.Rom, storageDescription.Size);
                        break;

                    case StorageType.Ram:
                        presenter.SetMaxValueProgress(
                            TypeStatusPanel.Ram,
                            storageDescription.Size < 0 ? description.DeviceFamily.MaxRamSize : storageDescription.Size
                        );
                        break;

                    case StorageType.Retain:
                        isRetainVisible = true;
                        presenter.SetMaxValueProgress(TypeStatusPanel.Retain, storageDescription.Size);
                        break;

                    case StorageType.SystemRetain:
                        isSystemRetainVisible = true;
                        presenter.SetMaxValueProgress(TypeStatusPanel.SystemRetain, storageDescription.Size);
                        break;

                    case StorageType.SystemRam:
                        isSystemRamVisible = true;
                        presenter.SetMaxValueProgress(TypeStatusPanel.SystemRam, storageDescription.Size);
                        break;

                    case StorageType.VisualizationRam:
                        isVisualizationRamVisible = true;
                        presenter.SetMaxValueProgress(TypeStatusPanel.VisualizationRam, storageDescription.Size);
                        break;

                    case StorageType.VisualizationRom:
                        isVisualizationRomVisible = true;
                        presenter.SetMaxValueProgress(TypeStatusPanel.VisualizationRom, storageDescription.Size);
                        break;

                    case StorageType.VisualizationResourcesRom:
                        isRomResourcesVisualizationVisible = true;
                        presenter.SetMaxValueProgress(TypeStatusPanel.VisualizationResourcesRom, storageDescription.Size);
                        break;
                }
            }

            // Visibility is applied after the loop, so each flag reflects the whole storage list.
            presenter.ChangeStatusPanelVisibility(TypeStatusPanel.Retain, VisibledStatusPanel.Retain, isRetainVisible);
            presenter.ChangeStatusPanelVisibility(TypeStatusPanel.SystemRetain, VisibledStatusPanel.SystemRetain, isSystemRetainVisible);
            presenter.ChangeStatusPanelVisibility(TypeStatusPanel.SystemRam, VisibledStatusPanel.SystemRam, isSystemRamVisible);
            presenter.ChangeStatusPanelVisibility(TypeStatusPanel.VisualizationRam, VisibledStatusPanel.VisualizationRam, isVisualizationRamVisible);
            presenter.ChangeStatusPanelVisibility(TypeStatusPanel.VisualizationRom, VisibledStatusPanel.VisualizationRom, isVisualizationRomVisible);
            presenter.ChangeStatusPanelVisibility(TypeStatusPanel.VisualizationResourcesRom, VisibledStatusPanel.VisualizationResourcesRom, isRomResourcesVisualizationVisible);
        }
    }
}
