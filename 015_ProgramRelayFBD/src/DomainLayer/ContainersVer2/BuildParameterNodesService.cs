/*
 * Builds the description items that expose program variables as device parameters. Each parameter
 * consists of a NODE, a PROPERTY and a DESCRIPTOR item, wrapped in a ParameterDescriptor.
 * Descriptions come from the variable description repository, or are created from the variable
 * info when the repository has none. Every built parameter takes the next id from the shared
 * VariableIdManager. An existing PROPERTY item with the same direction, type name and size is
 * reused; otherwise a new one is created. Unsupported storage types, variable types and variable
 * info subtypes throw NotSupportedException.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
   using ProgramRelayFBD.Properties;
   using Jalmenex.DeviceContainersVer2;
   using Jalmenex.ProgrammableRelay;
   using System;
   using System.Collections.Generic;
   using System.Globalization;

   /// <summary>
   /// Предоставляет сервис для построения узлов параметров для различных переменных
   /// </summary>
   public sealed class BuildParameterNodesService
   {
      #region Fields

      private readonly ParameterDescriptionRepository _propertyNodeRepository;
      private readonly VariableDescriptionRepository _variableDescriptionRepository;
      private readonly VariableIdManager _uniqueVariableIdManager;
      private readonly ProgramCode _program;

      #endregion

      #region .ctor

      public BuildParameterNodesService(ParameterDescriptionRepository propertyNodeRepository, ProgramCode program, VariableDescriptionRepository variableDescriptionRepository, VariableIdManager uniqueVariableIdManager)
      {
         _propertyNodeRepository = propertyNodeRepository;
         _program = program;
         _variableDescriptionRepository = variableDescriptionRepository;
         _uniqueVariableIdManager = uniqueVariableIdManager;
      }

      #endregion

      #region Public Members

      /// <summary>
      /// Создает узлы параметров для переменной (или коллекции переменных в случае сетевой переменной) по ID
      /// </summary>
      /// <param name="variableInfo">Информация о переменной или сетевой переменной</param>
      /// <returns>Коллекция узлов параметров</returns>
      public IEnumerable<ParameterDescriptor> BuildByVariable(BaseVariableInfo variableInfo)
      {
         // A null result from the repository means no stored descriptions, and one description is
         // then built from the info itself. An empty, non-null sequence yields no parameters at
         // all.
         IEnumerable<VariableDescription> variableDescriptions =
            this._variableDescriptionRepository.FindByVariableInfo(variableInfo) ??
            new[] { CreateVariableDescription(variableInfo) };

         // This is an iterator, so the repository lookup and the id allocation run only as the
         // caller enumerates. Enumerating twice repeats both and consumes fresh ids.
         foreach (var variableDescription in variableDescriptions)
         {
            // The variable is looked up through the program's generator by the description's
            // VariableId.
            Jalmenex.ProgrammableRelay.BaseVariable variable = this._program.Generator.GetVariable(variableDescription.VariableId);
            // The direction comes from the variable's storage type, not from the caller.
            var parameterDescription = CreateParameterNodesByVariable(variable,
               variableDescription.VariableName, 
               variableDescription.NodeValue, 
               this._uniqueVariableIdManager.GetNextVariableId().ToString(),
               DefineInputOrOutput(variable));

            // A negative register means none was set. It must be skipped here because
            // SetModbusRegister throws on negative values.
            if (variableDescription.ModbusRegister >= 0)
            {
               parameterDescription.SetModbusRegister(variableDescription.ModbusRegister);
            }

            if (variableDescription.DefaultValue != null)
            {
               // The default value is formatted by the variable's value type, so, for example, a
               // Float default is written in exponent form.
               parameterDescription.SetDefaultValue(GetDefaultValueAsString(
                  variableDescription.DefaultValue,
                  variable.Template.ValueType));
            }

            yield return parameterDescription;
         }
      }

      /// <summary>
      /// Создает узлы параметров для входного параметра
      /// </summary>
      /// <param name="variable">Переменная</param>
      /// <param name="inputNumber">Номер входного параметра</param>
      /// <param name="nodeValue">Значение узла данных</param>
      /// <returns>Узлы параметров</returns>
      public ParameterDescriptor BuildInputByVariable(BaseVariable variable, int inputNumber, string nodeValue)
      {
         // The descriptor name is the String63 resource text with the number appended. The
         // parameter is always built as an input, so its PROPERTY gets WRITE = YES.
         return CreateParameterNodesByVariable(variable, Resources.String63 + inputNumber, nodeValue,
            this._uniqueVariableIdManager.GetNextVariableId().ToString(), true);
      }

      /// <summary>
      /// Создает узлы параметров для выходного параметра
      /// </summary>
      /// <param name="variable">Переменная</param>
      /// <param name="outputNumber">Номер выходного параметра</param>
      /// <param name="nodeValue">Значение узла данных</param>
      /// <returns>Узлы параметров</returns>
      public ParameterDescriptor BuildOutputByVariable(BaseVariable variable, int outputNumber, string nodeValue)
      {
         // This is the same as the input case, but uses the String64 text and the output
         // direction, so WRITE = NO.
         return CreateParameterNodesByVariable(variable, Resources.String64 + outputNumber, nodeValue,
            this._uniqueVariableIdManager.GetNextVariableId().ToString(), false);
      }

      #endregion

      #region Private Methods

      /// <summary>
      /// Coil maps to output (false) and Holding maps to input (true). This flag later sets the
      /// PROPERTY's WRITE value.
      /// </summary>
      private static bool DefineInputOrOutput(BaseVariable variable)
      {
         switch (variable.Template.StorageType)
         {
            case StorageType.Coil:
               return false;
            case StorageType.Holding:
               return true;
         }

         // Any storage type other than Coil or Holding ends here.
         throw new NotSupportedException();
      }

      private VariableDescription CreateVariableDescription(BaseVariableInfo variableInfo)
      {
         // The real variable is resolved from the program before the info type is inspected, so it
         // is resolved for both kinds.
         BaseVariable variable = variableInfo.GetRealVariable(this._program);

         if (variableInfo is VariableInfo)
         {
            return VariableDescription.AsStandard(variable, variableInfo.NameVariable);
         }

         // A network variable's register address is converted with Convert.ToInt32 and its default
         // value is carried along. Plain VariableInfo carries neither.
         if (variableInfo is NetworkVariableInfo networkVarInfo)
         {
            return VariableDescription.AsNetwork(variable,
               networkVarInfo.NameVariable,
               Convert.ToInt32(networkVarInfo.AddressRegister),
               networkVarInfo.DefaultValue.Value);
         }

         // Any other BaseVariableInfo subtype is rejected.
         throw new NotSupportedException();
      }

      /// <summary>
      /// The NODE links to the other two items through their OpeningAttributes. For nodeValue "X1"
      /// and address 18, a new property is named "PR_X1", the descriptor is "DES_X1", and the node
      /// holds VALUE&lt;0x0012&gt; = "X1". Convert.ToUInt16 throws OverflowException for an address
      /// outside 0–65535.
      /// </summary>
      private ParameterDescriptor CreateParameterNodesByVariable(BaseVariable variable,
         string descriptorName,
         string nodeValue,
         string uniqueId,
         bool isInput)
      {
         // For example, UnsignedShortInteger gives "UNSIGNED" with size 2. These two values,
         // together with the direction, are the key for finding a shared PROPERTY item.
         string typeName = ConvertVariableTypeName(variable.Template.ValueType);
         int typeSize = ConvertVariableTypeSize(variable.Template.ValueType);

         // Получение описания параметра (или его создание, если оно не было найдено)
         DescriptionItem propertyNode =
            this._propertyNodeRepository.FindPropertyNode(isInput, typeName, typeSize) ??
            CreatePropertyNode(
               "PR_" + nodeValue,
               isInput,
               typeName,
               typeSize);

         // Генерирование описания
         DescriptionItem descriptorNode =
            CreateDescriptorNode(
               descriptorName,
               "DES_" + nodeValue,
               uniqueId);

         // Формирование и возврат узла данных
         return new ParameterDescriptor(
            CreateNode(
               nodeValue,
               Convert.ToUInt16(variable.Address),
               propertyNode.OpeningAttributes,
               descriptorNode.OpeningAttributes),
            propertyNode,
            descriptorNode);
      }

      /// <summary>
      /// The address goes into the key as four lowercase hex digits. A ushort never needs more, so
      /// 255 gives "VALUE&lt;0x00ff&gt;".
      /// </summary>
      private static DescriptionItem CreateNode(string parameterName,
                                                ushort address,
                                                string propertyName,
                                                string descriptorName)
      {
         return new DescriptionItem("NODE", null, null)
            .SetPropertyValue("PROPERTY", propertyName)
            .SetPropertyValue(string.Format("VALUE<0x{0:x4}>", address), parameterName)
            .SetPropertyValue("DESCRIPTOR", descriptorName);
      }

      /// <summary>
      /// READ, OPERATIVE and KOMPLEX_TYPES are fixed. Only WRITE, TYPE and SIZE vary. The opening
      /// attribute is the name that CreateNode copies into the node's PROPERTY value.
      /// </summary>
      private static DescriptionItem CreatePropertyNode(string propertyName,
                                                        bool isInput,
                                                        string typeName,
                                                        int typeSize)
      {
         var propertyDesciption = new DescriptionItem("PROPERTY", null, null)
         {
            OpeningAttributes = propertyName
         }
         .SetPropertyValue("READ", "YES");

         return propertyDesciption
            .SetPropertyValue("WRITE", isInput ? "YES" : "NO")
            .SetPropertyValue("OPERATIVE", "YES")
            .SetPropertyValue("KOMPLEX_TYPES", "NO")
            .SetPropertyValue("TYPE", typeName)
            .SetPropertyValue("SIZE", typeSize.ToString());
      }

      /// <summary>
      /// M0x82 holds the display name and M0x0d the unique id. FindByParameterId later locates the
      /// descriptor by matching M0x0d exactly.
      /// </summary>
      private static DescriptionItem CreateDescriptorNode(string name,
                                                          string nodeAttribute,
                                                          string uniqueId)
      {
         return new DescriptionItem("DESCRIPTOR", null, null)
         {
            OpeningAttributes = nodeAttribute
         }
         .SetPropertyValue("M0x82", name)
         .SetPropertyValue("M0x0d", uniqueId);
      }

      /// <summary>
      /// Each conversion throws if the value does not fit the target type. For example, -1 for an
      /// unsigned type raises OverflowException.
      /// </summary>
      private static string GetDefaultValueAsString(object defaultValue, VariableType variableType)
      {
         switch (variableType)
         {
            case VariableType.Float:
               // The invariant "e" format gives 1.5 as "1.500000e+000", which becomes
               // "1.500000e000" once "+" is removed. Negative exponents keep their sign, so 0.01
               // becomes "1.000000e-002".
               return Convert.ToSingle(defaultValue).ToString("e", CultureInfo.InvariantCulture)
                     .Replace("+", String.Empty);

            case VariableType.UnsignedLongInteger:
               return Convert.ToUInt32(defaultValue).ToString(CultureInfo.InvariantCulture);

            case VariableType.UnsignedCharacter:
               return Convert.ToByte(defaultValue).ToString(CultureInfo.InvariantCulture);

            case VariableType.UnsignedShortInteger:
               return Convert.ToUInt16(defaultValue).ToString(CultureInfo.InvariantCulture);

            case VariableType.Binary:
               // Any nonzero value is written as "1".
               return Convert.ToInt32(defaultValue) == 0 ? "0" : "1";
         }

         throw new NotSupportedException();
      }

      /// <summary>
      /// Binary is described as "ENUM". All three unsigned widths share "UNSIGNED" and are told
      /// apart only by the size below.
      /// </summary>
      private static string ConvertVariableTypeName(VariableType variableType)
      {
         switch (variableType)
         {
            case VariableType.Binary:
               return "ENUM";

            case VariableType.UnsignedCharacter:
            case VariableType.UnsignedShortInteger:
            case VariableType.UnsignedLongInteger:
               return "UNSIGNED";

            case VariableType.Float:
               return "FLOAT";
         }

         throw new NotSupportedException();
      }

      /// <summary>
      /// The sizes are in bytes. Binary takes a full byte, the same as UnsignedCharacter.
      /// </summary>
      private static int ConvertVariableTypeSize(VariableType variableType)
      {
         switch (variableType)
         {
            case VariableType.UnsignedCharacter:
            case VariableType.Binary:
               return 1;

            case VariableType.UnsignedShortInteger:
               return 2;

            case VariableType.UnsignedLongInteger:
            case VariableType.Float:
               return 4;
         }

         throw new NotSupportedException();
      }

      #endregion
   }
}
