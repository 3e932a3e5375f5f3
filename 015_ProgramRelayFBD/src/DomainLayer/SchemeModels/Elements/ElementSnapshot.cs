/*
 * Holds a fixed copy of one diagram element's state: identity, title, descriptor, location,
 * output-inversion flag, font size, comment, display-name overrides, functional block type,
 * primitives, ports, the IsAddToMacroProperty flag and ZOrder. Every property is get-only and set
 * once by the constructor. The constructor copies the three incoming sequences into new arrays, so
 * the snapshot's arrays do not change when the caller's collections do, although the items
 * themselves are still shared references. FromPorts is a factory that reads the ports from an
 * NPortCollection and passes every other argument through to the constructor unchanged.
 */
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Jalmenex.ProgrammableRelay;
using System;
using System.Collections.Generic;
using System.Linq;

#nullable enable

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{

    /// <summary>
    /// Снимок данных Element
    /// </summary>
    public sealed class ElementSnapshot
    {
        /// <summary>
        /// Identifier of the captured element, stored as given with no check against Guid.Empty.
        /// </summary>
        public Guid UniqueId { get; }

        /// <summary>
        /// Отображаемое имя Element
        /// </summary>
        public string Title { get; }

        /// <summary>
        /// Дополнительное описание Element
        /// </summary>
        public string Descriptor { get; }

        /// <summary>
        /// Расположение Element на плоскости показа
        /// </summary>
        public NPointF Location { get; }

        /// <summary>
        /// Признак инверсии выхода
        /// </summary>
        public bool IsInvertOutput { get; }

        /// <summary>
        /// Размер шрифта в отображаемом Title в Element
        /// </summary>
        public float FontSize { get; }

        /// <summary>
        /// Комментарий к Element
        /// </summary>
        public string Comment { get; }

        /// <summary>
        /// Переопределения отображаемых имен
        /// </summary>
        public ListPropertiesControl.Item[] DisplayNameOverrides { get; }

        /// <summary>
        /// Тип функционального блока
        /// </summary>
        public FB FbType { get; }

        /// <summary>
        /// Примитивы Element
        /// </summary>
        public NPrimitiveModel[] Primitives { get; }

        /// <summary>
        /// Ports captured when the snapshot is made; through FromPorts this holds every node of the
        /// port collection, and each node must be a PortConnection.
        /// </summary>
        public PortConnection[] Ports { get; }

        public bool IsAddToMacroProperty { get; }

        /// <summary>
        /// Stored as given; the constructor puts no bounds on it, so negative values are kept.
        /// </summary>
        public int ZOrder { get; }

        /// <summary>
        /// Scalar and string arguments are stored without checks, so null strings pass through even
        /// under nullable annotations; only the sequence arguments can make construction fail.
        /// </summary>
        public ElementSnapshot(Guid uniqueId,
                               string title,
                               NPointF location,
                               string descriptor,
                               bool isInvertOutput,
                               float fontSize,
                               string comment,
                               IEnumerable<ListPropertiesControl.Item> nameOverrides,
                               FB fbType,
                               IEnumerable<NPrimitiveModel> primitives,
                               IEnumerable<PortConnection> ports,
                               bool isAddToMacroProperty,
                               int zOrder)
        {
            UniqueId = uniqueId;
            Title = title;
            Descriptor = descriptor;
            IsInvertOutput = isInvertOutput;
            Location = location;
            FontSize = fontSize;
            Comment = comment;
            FbType = fbType;
            IsAddToMacroProperty = isAddToMacroProperty;
            ZOrder = zOrder;

            // A null nameOverrides throws ArgumentNullException naming that parameter, after the
            // scalar properties are already assigned; ToArray then materializes the sequence into
            // an array owned by this snapshot.
            DisplayNameOverrides = (nameOverrides ?? throw new ArgumentNullException(nameof(nameOverrides))).ToArray();
            // primitives and ports have no explicit null check; a null there makes LINQ's ToArray
            // throw ArgumentNullException with LINQ's own parameter name instead.
            Primitives = primitives.ToArray();
            Ports = ports.ToArray();
        }

        /// <summary>
        /// For callers that hold the element's port collection rather than a ready sequence of
        /// ports.
        /// </summary>
        public static ElementSnapshot FromPorts(NPortCollection portCollection,
                                                Guid uniqueId,
                                                string title,
                                                NPointF location,
                                                string descriptor,
                                                bool isInvertOutput,
                                                float fontSize,
                                                string comment,
                                                IEnumerable<ListPropertiesControl.Item> nameOverrides,
                                                FB fbType,
                                                IEnumerable<NPrimitiveModel> primitives,
                                                bool isAddToMacroProperty,
                                                int zOrder)
        {
            // Cast is lazy, but the constructor's ToArray enumerates it at once, so a node that is
            // not a PortConnection raises InvalidCastException during this call.
            return new ElementSnapshot(uniqueId,
                                       title,
                                       location,
                                       descriptor,
                                       isInvertOutput,
                                       fontSize,
                                       comment,
                                       nameOverrides,
                                       fbType,
                                       primitives,
                                       portCollection.Nodes.Cast<PortConnection>(),
                                       isAddToMacroProperty,
                                       zOrder);
        }
    }
}
