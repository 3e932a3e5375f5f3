/*
 * Holds a project's symbol screen settings, filled from a snapshot and turned back into one by
 * CreateSnapshot. DisplayName labels the three settings in the property grid, and Browsable(false)
 * hides the bookkeeping members. The model has no parent, no children and no device parameters,
 * and leaves building its node to the given factory.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.SymbolScreen.Enums;

namespace Jalmenex.SymbolScreen.Models
{
    /// <summary>
    /// Настройки символьного экрана реле в проекте: подсветка, яркость и контраст.
    /// </summary>
    public sealed class SymbolScreenModel : IModelInfo
    {
        private readonly INodeContainerFactory _nodeContainerFactory;

        /// <summary>
        /// Both arguments must be non-null; the snapshot's values are copied and the snapshot is
        /// not kept.
        /// </summary>
        public SymbolScreenModel(SymbolScreenSnapshot snapshot, INodeContainerFactory nodeContainerFactory)
        {
            if (snapshot == null)
                throw new ArgumentNullException(nameof(snapshot));

            _nodeContainerFactory = nodeContainerFactory ?? throw new ArgumentNullException(nameof(nodeContainerFactory));
            BackLight = snapshot.BackLight;
            Brightness = snapshot.Brightness;
            Contrast = snapshot.Contrast;
        }

        [DisplayName("Подсветка")]
        public BackLight BackLight { get; set; }

        [DisplayName("Яркость")]
        public int Brightness { get; set; }

        [DisplayName("Контраст")]
        public int Contrast { get; set; }

        /// <summary>
        /// Set when a value changes in the grid; CreateSnapshot leaves it as it is.
        /// </summary>
        [Browsable(false)]
        public bool IsModified { get; set; }

        [Browsable(false)]
        public IModelInfo ParentModelInfo => null;

        public SymbolScreenSnapshot CreateSnapshot() => new SymbolScreenSnapshot(BackLight, Brightness, Contrast);

        public INodeContainer CreateNodeContainer(IModuleHost host) => _nodeContainerFactory.CreateNodeContainer(this, host);

        /// <summary>
        /// The screen settings reach the relay with the program, not as parameters.
        /// </summary>
        public IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory)
            => Enumerable.Empty<IParameter>();

        /// <summary>
        /// Returns a new empty list on each call, so a caller that adds to it does not change the
        /// model.
        /// </summary>
        public IList<IModelInfo> GetModelChildren() => new List<IModelInfo>();
    }
}
