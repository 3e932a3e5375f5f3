using ProgramRelayFBD.DomainLayer.OnlineDebugging;
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.OnlineDebugging
{
   /// <summary>
   /// Структура для хранения данных получаемых от устройства, которая позволяет добавлять данные в любой последовательности, а сортирует по мере добавления.
   /// Осуществляет самоконтроль при добавлении новых блоков (не завершается успехом, если добалять пересекающиеся блоки).
   /// </summary>
   /// <remarks>
   /// При отправке данных с устройства или на устройство, при ошибке протокол RTU отправитель обязан перепослать сообщение и получатель обязан
   /// осуществить валидацию принятого сообщения. Так, если при передаче стандартного буфера возникла ошибка, то при его отправке будут переданы
   /// общее смещение и отдельные смещения команд. При приеме команды будет проверяться уникальность смещения, если такого смещения еще не было - команды соединяются,
   /// если же существует, то прием сообщения осуществляется заново до N раз (N - константное число, задает размер "скользящего окна").
   /// </remarks>
   public sealed class WhollyDataUnit
   {
      /// <summary>
      /// Keys are offsets counted from the end of the whole buffer. Sorted ascending, they are
      /// reversed in ToArray so the data comes out in buffer order.
      /// </summary>
      private readonly SortedDictionary<int, Byte[]> _dataUnits;
      private readonly AttemptCounter _attemptCounter;

      /// <summary>
      /// Initializes a new instance of the <see cref="WhollyDataUnit"/> class.
      /// </summary>
      public WhollyDataUnit()
      {
         _dataUnits = new SortedDictionary<int, Byte[]>();
         // Allows up to 3 overlapping blocks in a row. Any accepted block resets the count.
         _attemptCounter = new AttemptCounter(3);
      }

      /// <param name="dataBlock">Блок с отложенными данными, полученный от устройства</param>
      /// <param name="offsetUntilEnd">Смещение от конца общего буфера данных (<see cref="WhollyDataUnit"/>)</param>
      /// <exception cref="ArgumentOutOfRangeException"><paramref name="offsetUntilEnd"/> - смещение, начиная от конца данных "все блоки - 1".</exception>
      /// <exception cref="OnlineDebuggingException">Адрес добавляемого блока полностью или частично совпадает с уже существующими</exception>
      public void AddBlock(Int32 offsetUntilEnd, Byte[] dataBlock)
      {
         if (offsetUntilEnd < 0)
            throw new ArgumentOutOfRangeException(nameof(offsetUntilEnd));

         // The block occupies the closed range from its offset to offset + length − 1. A 4-byte
         // block at offset 10 spans 10..13 and conflicts with any stored block touching that
         // range.
         if (IsNotIntersected(offsetUntilEnd, offsetUntilEnd + dataBlock.Length - 1))
         {
            // An overlapping block is dropped without being stored until the attempt limit is
            // exceeded.
            _dataUnits.Add(offsetUntilEnd, dataBlock);
            _attemptCounter.Reset();
         }
         else if (!_attemptCounter.TryIncrement())
         {
            throw new OnlineDebuggingException(Resources.DeviceSendWrongCommandBlockData);
         }
      }

      public Byte[] ToArray()
      {
         // Highest offset first, because offsets count from the end of the buffer.
         return _dataUnits.Reverse().Select(item => item.Value).SelectMany(item => item).ToArray();
      }

      private bool IsNotIntersected(Int32 beginPosition, Int32 endPosition)
      {
         // Blocks only touching at the ends are allowed. A block ending at 9 and one starting at
         // 10 do not intersect.
         return _dataUnits.All(item => item.Key + item.Value.Length - 1 < beginPosition || endPosition < item.Key);
      }
   }
}
