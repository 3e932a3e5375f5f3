/*
 * Stores symbol screen settings as three integers (backlight mode, brightness and contrast),
 * tagged with project-setting discriminator 6. It converts them to and from a
 * SymbolScreenSnapshot.
 */
using System;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using Jalmenex.SymbolScreen.Enums;
using Jalmenex.SymbolScreen.Models;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ProjectSettings
{
    public class SymbolScreenStoreModel : BaseProjectSettingStoreModel
    {
        #region Свойства

        public int BackLight { get; init; }
        public int Brightness { get; init; }
        public int Contrast { get; init; }

        public override int Discriminator => 6;

        #endregion

        #region Методы

        /// <summary>
        /// The BackLight enum is stored as its underlying integer, while brightness and contrast
        /// are copied directly.
        /// </summary>
        internal static SymbolScreenStoreModel From(SymbolScreenSnapshot snapshot) =>
            new()
            {
                BackLight = (int)snapshot.BackLight,
                Brightness = snapshot.Brightness,
                Contrast = snapshot.Contrast
            };

        /// <summary>
        /// BackLight is cast back through Enum.ToObject, which does not check that the value is
        /// defined. Brightness and contrast pass through with no range check.
        /// </summary>
        public SymbolScreenSnapshot CreateSymbolScreenSnapshot() => new(
            backLight: (BackLight)Enum.ToObject(typeof(BackLight), BackLight),
            brightness: Brightness, contrast: Contrast
        );

        #endregion
    }
}
