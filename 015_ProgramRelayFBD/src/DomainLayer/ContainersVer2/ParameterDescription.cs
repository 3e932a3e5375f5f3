namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
   using Jalmenex.DeviceContainersVer2;
   using Jalmenex.DeviceContainersVer2.ValueObjects;
   using System;

   /// <summary>
   /// Содержит описание параметра
   /// </summary>
   public sealed class ParameterDescriptor
   {
      private readonly DescriptionItem _descriptorNode;

      #region Properties
      /// <summary>
      /// Возвращает узел данных
      /// </summary>
      public DescriptionItem Node { get; }

      /// <summary>
      /// Возращает узел параметра
      /// </summary>
      public DescriptionItem PropertyNode { get; set; }

      /// <summary>
      /// Возвращает узел дескрипора
      /// </summary>
      public DescriptionItem DescriptorNode
      {
         get { return this._descriptorNode; }
      }

      #endregion

      #region .ctor

      /// <summary>
      /// Инициализиурет новый экземпляр класа
      /// </summary>
      /// <param name="node">узел данных</param>
      /// <param name="propertyNode">узел параметра</param>
      /// <param name="descriptorNode">узел дескриптора</param>
      public ParameterDescriptor(DescriptionItem node, DescriptionItem propertyNode, DescriptionItem descriptorNode)
      {
         this.Node = node;
         this.PropertyNode = propertyNode;
         this._descriptorNode = descriptorNode;
      }

      #endregion

      #region Set 
      /// <summary>
      /// Устанавливает минимальное и максимальное значения переменной
      /// </summary>
      /// <param name="minValue">Минимальное значение</param>
      /// <param name="maxValue">Максимальное значение</param>
      public void SetMinMaxValues(uint? minValue, uint? maxValue)
      {
         // Each bound is written only when given, so a null leaves any earlier M0x07 or M0x08
         // value in place.
         if (minValue != null) this._descriptorNode.SetPropertyValue("M0x07", minValue.ToString()); 
                
         if (maxValue != null) this._descriptorNode.SetPropertyValue("M0x08", maxValue.ToString());
      }
         
      /// <summary>
      /// Устанавливает границы значения любого числового типа, записанные по-английски
      /// </summary>
      public void SetMinMaxValues(object minValue, object maxValue)
      {
         if (minValue != null) this._descriptorNode.SetPropertyValue("M0x07", System.Convert.ToString(minValue, System.Globalization.CultureInfo.InvariantCulture));

         if (maxValue != null) this._descriptorNode.SetPropertyValue("M0x08", System.Convert.ToString(maxValue, System.Globalization.CultureInfo.InvariantCulture));
      }

      /// <summary>
      /// Устанавливает регистр Modbus переменной
      /// </summary>
      /// <param name="register">Регистр Modbus</param>
      public void SetModbusRegister(int register)
      {
         if (register < 0)
         {
            throw new ArgumentOutOfRangeException(nameof(register));
         }

         // Written as 0x plus at least four uppercase hex digits, e.g. 16 gives "0x0010".
         this._descriptorNode.SetPropertyValue(
            "M0x03", 
            "0x" + register.ToString("X4"));
      }

      /// <summary>
      /// Устанавливает значение переменной по умолчанию
      /// </summary>
      /// <param name="defaultValue">Значение переменной по умолчанию</param>
      public void SetDefaultValue(string defaultValue)
      {
         if (defaultValue == null)
         {
            throw new ArgumentNullException(nameof(defaultValue));
         }

         this._descriptorNode.SetPropertyValue("M0x06", defaultValue);
      }

      /// <summary>
      /// Устанавливает номер строки переменной в секции строк
      /// </summary>
      public void SetStringIndex(string stringIndex)
      {
         this._descriptorNode.SetPropertyValue("M0x09", stringIndex);
      }

      /// <summary>
      /// Устанавливает вид отображения значения переменной
      /// </summary>
      public void SetMappingType(MappingTypeEnum mappingType)
      {
         this._descriptorNode.SetPropertyValue("M0x0A", ((int)mappingType).ToString());
      }

      /// <summary>
      /// Устанавливает признаки параметра (скрытый, только чтение по сети, архивируемый)
      /// </summary>
      public void SetCustomAttribute(CustomAttributes attributes)
      {
         this._descriptorNode.SetPropertyValue("M0x0C", attributes.Flags.ToString());
      }

      /// <summary>
      /// Устанавливает признак сохранения значения после отключения питания
      /// </summary>
      public void SetIsRetain(bool isRetain)
      {
         this._descriptorNode.SetPropertyValue("M0x0E", isRetain ? "1" : "0");
      }

      #endregion
   }
}
