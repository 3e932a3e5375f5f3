using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Jalmenex.ProgrammableRelay;
using Nevron.Dom;
using System.Runtime.Serialization;
using DomainTemplates;

namespace ProgramRelayFBD
{
    [Serializable]
    public sealed class NMyLinePath : NLinePath
    {
        /// <summary>
        /// Runs after binary deserialization so that line paths saved by older versions are
        /// upgraded in place before the diagram uses them.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext sc)
        {
            //Compatibility with previous versions
            Connector.NMyStyle gradientStyleableElement = base.Style as Connector.NMyStyle;
            // Older diagrams stored a plain style; it is replaced by an NMyStyle that keeps the
            // existing stroke, or a null stroke when there was no style at all.
            if (null == gradientStyleableElement)
            {
                gradientStyleableElement = new Connector.NMyStyle
                {
                    StrokeStyle = base.Style?.StrokeStyle
                };

                base.Style = gradientStyleableElement;
            }

            // A path that is not an anchor of a PortConnection keeps its stroke unchanged.
            PortConnection portConnection = GetPort();
            
            if (null == portConnection)
            {
                return;
            }

            Color colorFromType = NativeMethods.GetColorFromVariableType(portConnection.TypeLine.DataType);
            
            // Colours are compared by ARGB value, so equal colours with different names or origins
            // still count as a match and the style is left alone.
            if (colorFromType.ToArgb() == gradientStyleableElement.DefaultStrokeStyle.Color.ToArgb())
            {
                return;
            }
            // The same stroke instance becomes both the default and the current stroke, so the
            // line shows its data-type colour straight away.
            NStrokeStyle defaultStrokeStyle = new NStrokeStyle(colorFromType);
            gradientStyleableElement.DefaultStrokeStyle = defaultStrokeStyle;
            gradientStyleableElement.StrokeStyle = defaultStrokeStyle;
        }
        internal PortConnection GetPort()
        {
            // The path is expected to sit two levels below its owning shape; any other nesting
            // yields null.
            NShape nShape = base.ParentNode?.ParentNode as NShape;
            if (null == nShape)
            {
                return null;
            }
            Guid uniqueId = UniqueId;
            IEnumerable<PortConnection> source = nShape.Ports.Nodes.OfType<PortConnection>();
            // Returns the first port whose anchor id matches this path's UniqueId, or null when
            // none matches.
            System.Func<PortConnection, bool> func = (PortConnection item) => object.Equals(item.AnchorUniqueId, uniqueId);
            return source.FirstOrDefault(func);
        }

        public NMyLinePath()
        {
            
        }

        public NMyLinePath(float startX, float startY, float endX, float endY) : base(startX, startY, endX, endY)
        {

        }
    }
    /// <summary>
    /// Port data type abstract class.
    /// </summary>
    [Serializable]
    public abstract class PortDataType : ValueObject<PortDataType>, ICloneable
    {
        /// <summary>
        /// Type of a port that takes the type of the port it is connected with.
        /// </summary>
        internal const VariableType Logical = VariableType.Any;

        /// <summary>
        /// Gets the type of the variable.
        /// </summary>
        /// <value>The type of the variable.</value>
        internal VariableType DataType { get; }

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PortDataType"/> class.
        /// </summary>
        /// <param name="dataType">Type of the variable.</param>
        protected PortDataType(VariableType dataType)
        {
            DataType = dataType;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>A clone of the instance.</returns>
        public abstract object Clone();
        /// <summary>
        /// Determines whether the current instance can be converted to the specified type.
        /// </summary>
        /// <param name="portDataType">Port data type.</param>
        /// <returns>A Boolean value, indicating whether the instance can be converted to type portDataType.</returns>
        public abstract bool CanBeConvertedTo(PortDataType portDataType);

        #endregion
    }

    [Serializable]
    internal class PrimitivePortDataType : PortDataType
    {
        #region Constructors

        public PrimitivePortDataType(VariableType dataType) : base(dataType)
        {
        }

        #endregion

        #region Overriden Methods

        public override object Clone()
        {
            return new PrimitivePortDataType(DataType);
        }

        /// <summary>
        /// Any primitive can link to any other primitive whatever its VariableType; every other
        /// port type is refused.
        /// </summary>
        public override bool CanBeConvertedTo(PortDataType portDataType)
        {
            // for now, we know how to convert a primitive to another primitive
            return portDataType is PrimitivePortDataType;
        }

        /// <summary>
        /// Gets the equality attributes.
        /// </summary>
        /// <returns>Equality atttributes in the end of the yield.</returns>
        protected override IEnumerable<object> GetEqualityAttributes()
        {
            // Two primitive port types are equal exactly when their VariableType is equal.
            yield return DataType;
        }

        #endregion
    }
}
