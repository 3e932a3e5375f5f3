namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
   using ProgramRelayFBD.Properties;
   using Jalmenex.DeviceContainersVer2;
   using Jalmenex.ProgrammableRelay;
   using Jalmenex.ProgrammableRelay.Series200;
   using System;
   using System.Collections.Generic;
   using System.Linq;
   using System.ComponentModel;

   /// <summary>
   /// Предоставляет сервис для поиска нужного узла данных в контейнере описераний
   /// </summary>
   public sealed class FindNodeIndexService : IFindNodeIndexService
   {
      /// <summary>
      /// Получить номер узла данных 
      /// </summary>
      /// <param name="parameterId">Id параметра</param>
      /// <param name="containerDescriptions">Коллекция контейнера с описаниями</param>
      public int FindByParameterId(string parameterId, IEnumerable<DescriptionItem> containerDescriptions)
      {
         // Получаем данные о дескрипторах
         List<DescriptionItem> containerDescriptionsAsList = containerDescriptions.ToList();

         // The whole sequence is materialised once so the DESCRIPTORS and NODE_KAT lookups below
         // do not enumerate the source twice.
         DescriptionItem descriptorsItem = containerDescriptionsAsList
            .GetNodes("DESCRIPTORS")
            .FirstOrDefault();

         if (descriptorsItem == null)
         {
            throw new CompilerException();
         }

         // Descriptor ids in M0x0d are matched ordinally, so case and culture must agree exactly
         // with parameterId.
         DescriptionItem descriptor = descriptorsItem.Children
            .GetNodes("DESCRIPTOR")
            .FirstOrDefault(item => String.Equals(item.GetPropertyValue("M0x0d"), parameterId, StringComparison.Ordinal));

         // A missing DESCRIPTORS section or an unknown parameter id both end in CompilerException
         // with no message.
         if (descriptor == null)
         {
            throw new CompilerException();
         }

         // Получаем данные об узлах данных с фильтрацией и поиском нужного узла
         int paramIndex = containerDescriptionsAsList
            .GetNodes("NODE_KAT")
            .GetItemWithChildren()
            .FindNodeWithValueIndex(item => String.Equals(item.GetPropertyValue("DESCRIPTOR"),
               descriptor.OpeningAttributes,
               StringComparison.InvariantCultureIgnoreCase));

         // The descriptor link in a node is compared ignoring case, unlike the id match above, so
         // descriptor attributes differing only in case resolve to the same node.
         return paramIndex;
      }

      /// <summary>
      /// Получить номер узла данных 
      /// </summary>
      /// <param name="variable">Переменная</param>
      /// <param name="containerDescriptions">Коллекция контейнера с описаниями</param>
      public int FindByVariable(BaseVariable variable, IEnumerable<DescriptionItem> containerDescriptions)
      {
         if (variable == null)
         {
            throw new ArgumentNullException(nameof(variable));
         }

         // The sequence is materialised once because both the PROPERTIES and NODE_KAT lookups read
         // it.
         List<DescriptionItem> containerDescriptionsAsList = containerDescriptions.ToList();

         // Формируем словарь свойств, подходящих переменной
         Dictionary<string, DescriptionItem> properties = containerDescriptionsAsList
            .GetNodes("PROPERTIES")
            .GetItemWithChildren()
            .Where(item => String.Equals(item.GetPropertyValue("WRITE"),
               variable.Template.StorageType == StorageType.Holding ? "YES" : "NO"))
            .ToDictionary(item => item.OpeningAttributes);

         // Node VALUE attributes are parsed as invariant-culture int strings through this
         // converter.
         TypeConverter converter = TypeDescriptor.GetConverter(typeof(int));

         // Поиск и возврат индекса искомого параметра
         return containerDescriptionsAsList
            .GetNodes("NODE_KAT")
            .GetItemWithChildren()
            .FindNodeWithValueIndex(item => EqualsByAddress(variable.Address, item, converter)
               && properties.ContainsKey(item.GetPropertyValue("PROPERTY") ?? string.Empty));
      }

      /// <summary>
      /// Проверяет, адрес переменной пользовательской программы соответствует адресу из описания
      /// </summary>
      /// <param name="address">Адрес переменной</param>
      /// <param name="node">Узел описаний</param>
      /// <param name="converter">Конвертер, для преобразования string в нужный тип</param>
      private static bool EqualsByAddress(int address, DescriptionItem node, TypeConverter converter)
      {
         // A VALUE attribute that is not a valid int makes the converter throw rather than return
         // null.
         object value = converter.ConvertFromInvariantString(node.GetPropertyAttribute("VALUE"));
         if (value == null)
         {
            return false;
         }

         return (int)value == address;
      }
   }
}
