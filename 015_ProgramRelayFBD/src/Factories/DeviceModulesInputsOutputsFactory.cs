using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Nevron.Diagram;
using Nevron.Diagram.Batches;
using Nevron.Dom;
using Nevron.Filters;
using Nevron.GraphicsCore;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Factories.ElementBuilders;
using Font = System.Drawing.Font;

namespace ProgramRelayFBD.Factories
{
    /// <summary>
    /// Фабрика генерящая входа/выхода элементов
    /// в зависимости от количества входов и выходов модуля
    /// </summary>
    internal sealed class DeviceModulesInputsOutputsFactory : InputsOutputsBaseFactory
    {

        #region Fields

        /// <summary>
        /// Информация о модуле
        /// </summary>
        private readonly IDeviceModuleInfo _moduleInfo;

        #endregion

        #region Constructors

        /// <summary>
        /// Инициализирует экземпляр <see cref="DeviceModulesInputsOutputsFactory"/>
        /// модуля
        /// </summary>
        /// <param name="moduleInfo"></param>
        public DeviceModulesInputsOutputsFactory(IDeviceModuleInfo moduleInfo)
        {
             _moduleInfo = moduleInfo;
        }

        #endregion

        #region Overridden Members

        /// <summary>
        /// <see cref="InputsOutputsBaseFactory.CreateInputsOutputs"/>
        /// </summary>
        /// <param name="document"></param>
        public override void CreateInputsOutputs(NDrawingDocument document)
        {
            // Placement reads the existing layout and document bounds, so a view must already
            // exist.
            if (document.Views.Length < 1)
            {
                throw new InvalidOperationException(
                    "Прежде чем генерировать входа и выхода документа необходимо создать его представление.");
            }

            //Расчитываем координату Y с которой будут следовать элементы
            //Получаем указанное количество входов и выходов в модуле
            float startingY = GetStartYcoord(document,
                                             _moduleInfo.AnalogInputCount + _moduleInfo.DiscreteInputCount,
                                             _moduleInfo.AnalogOutputCount + _moduleInfo.DiscreteOutputCount);

            //Получаем токие же описания для входов и для выходов
            Dictionary<int, InOutDescription> inputsDescription = 
                GetInputsDescription(_moduleInfo.DiscreteInputCount, false);
            Dictionary<int, InOutDescription> analogInputsDescription =
                GetInputsDescription(_moduleInfo.AnalogInputCount, true);
            Dictionary<int, InOutDescription> outputsDescription = 
                GetOutputsDescription(_moduleInfo.DiscreteOutputCount, false);
            Dictionary<int, InOutDescription> analogOutputsDescription =
                GetOutputsDescription(_moduleInfo.AnalogOutputCount, true);
           
            //Вычисляем одинаковый шрифт для всех входов и выходов
            int commonFontSize = (from item in inputsDescription.Values.Concat(analogInputsDescription.Values)
                                                                      .Concat(outputsDescription.Values)
                                                                      .Concat(analogOutputsDescription.Values)
                                  select item.Title).CalculateCommonFontSize(ElementBlock.FontValue,
                                                                             new NSizeF(10, 10).ToSizeF());

            var toInsertNodes = new NNodeList();

            using (Font fontWithScale = new Font(ElementBlock.FontValue.Name, commonFontSize))
            {
                //Билдер для основного элемента
                var builder = new InputOutputDirector(ElementBuilder.Instance, fontWithScale,
                                                      null, default(VariableType));

                // Discrete inputs come first, then analog inputs continue from the same running Y,
                // so the module's inputs form one column on the left at X = 0.
                float currentY = startingY;
                //Проходим по всем входам и создаем соответствующию реализацию входа
                for (int i = 0; i < _moduleInfo.DiscreteInputCount; i++)
                {
                    var inputElement = ElementInput.Create(inputsDescription[i], i,
                                                           new NPointF(0, currentY), builder);

                    //Добавляем новый вход в коллекцию вставки
                    toInsertNodes.Add(inputElement);
                    // Identifiers are recorded on the module in the order the pins are created,
                    // discrete before analog; this happens before the batch insert and is not
                    // undone if insertion is refused.
                    _moduleInfo.InputIdentificators.Add(inputElement.UniqueId);

                    //Следующая координата входа по Y +20
                    currentY += 20f;
                }


                //Проходим по всем аналоговым входам и создаем соответствующию реализацию аналогового входа
                for (int i = 0; i < _moduleInfo.AnalogInputCount; i++)
                {
                    // Each analog pin gets its own director carrying the pin type from its
                    // description, unlike discrete pins which share one builder.
                    var inputElement = ElementInputAnalogue.Create(analogInputsDescription[i], i, i,
                                                                   new NPointF(0, currentY),
                                                                   new InputOutputDirector(ElementBuilder.Instance, fontWithScale,
                                                                   null, analogInputsDescription[i].PinType));

                    //Добавляем новый вход в коллекцию вставки
                    toInsertNodes.Add(inputElement);
                    _moduleInfo.InputIdentificators.Add(inputElement.UniqueId);

                    //Следующая координата входа по Y +20
                    currentY += 20f;
                }

                //Проходим по всем выходам и создаем соответствующию реализацию выхода
                currentY = startingY;
                // Outputs are placed in a column 10 in from the right edge of the current document
                // bounds.
                float shift = document.Bounds.Width - 10f;
                builder = new InputOutputDirector(ElementBuilder.Instance, fontWithScale,
                                                       default(VariableType), null);
                for (int i = 0; i < _moduleInfo.DiscreteOutputCount; i++)
                {
                    var outputElement = ElementOutput.Create(outputsDescription[i], i,
                                                             new NPointF(shift, currentY), builder);

                    //Добавляем новый вход в коллекцию вставки
                    toInsertNodes.Add(outputElement);
                    _moduleInfo.OutputIdentificators.Add(outputElement.UniqueId);


                    //Следующая координата входа по Y +20
                    currentY += 20f;
                }

                //Проходим по всем аналоговым выходам и создаем соответствующию реализацию выхода
                for (int i = 0; i < _moduleInfo.AnalogOutputCount; i++)
                {
                    var outputElement = ElementOutputAnalogue.Create(analogOutputsDescription[i], i, i,
                                                             new NPointF(shift, currentY),
                                                             new InputOutputDirector(ElementBuilder.Instance, fontWithScale,
                                                                                                analogOutputsDescription[i].PinType, null));

                    //Добавляем новый вход в коллекцию вставки
                    toInsertNodes.Add(outputElement);
                    _moduleInfo.OutputIdentificators.Add(outputElement.UniqueId);


                    //Следующая координата входа по Y +20
                    currentY += 20f;
                }
            }

            //Вставляем элементы
            var batchInsert = new NBatchInsert(document, toInsertNodes);
            // Nodes are inserted together at index 0 of the active layer; if the layer refuses,
            // nothing is inserted and the diagram is not resized.
            if (batchInsert.CanInsert(document.ActiveLayer, 0, false))
            {
                batchInsert.Insert(document.ActiveLayer, 0, false);
                // The diagram is resized after insertion so the new pins at the bottom or right
                // stay within its bounds.
                document.SizeToContent(new NSizeF(20, 100), new NMargins(0));
            }
        }

        internal static float GetStartYcoord(NDrawingDocument document,
                                             int moduleInputsCount,
                                             int moduleOutputsCount)
        {
            NNodeList inputs = document.ActiveLayer.Children(new NInstanceOfTypeFilter(typeof(BaseElementInput)));
            NNodeList outputs = document.ActiveLayer.Children(new NInstanceOfTypeFilter(typeof(BaseElementOutput)));

            //Высота необходимого расстояния между элиментами
            float inputsLen = 10 * (moduleInputsCount + 2);
            float outputsLen = 10 * (moduleOutputsCount + 2);

            // The gap search assumes both lists are in diagram order; without sorting,
            // neighbouring indices would not be neighbouring pins.
            inputs.Sort(NodeCoordinatesComparer.Instance);
            outputs.Sort(NodeCoordinatesComparer.Instance);

            INNode[] outputsNodes = new INNode[outputs.Count];
            outputs.CopyTo(outputsNodes,0);

            // Scans adjacent pairs of existing inputs top to bottom for the first gap tall enough
            // for the new block. The last input is never tested as a gap start; the fallback below
            // handles placement after it.
            for (int i = 0; i < inputs.Count - 1; i++)
            {
                Element current = (Element)inputs[i];
                Element next = (Element)inputs[i + 1];

                //Пропуск следущего входа если он ближе чем на 10 лямбд от текущего
                if (next.Location.Y - current.Location.Y < inputsLen)
                {
                    continue;
                }

                //В случае если существует выход то же ближе к текущему входу чем на 10 лябмд
                //то пропускаем этот вход
                if (outputsNodes.Any(item =>
                        {
                            var outputElement = (Element)item;
                            return outputElement.Location.Y >= current.Location.Y + 10 &&
                                   outputElement.Location.Y <= current.Location.Y + outputsLen;
                        }))
                {
                    continue;
                }

                // New pins start 20 below the input that opens the accepted gap, matching the 20
                // step used when laying pins out.
                return current.Location.Y + 20f;
            }

            //Получаем самый нижний вход или выход и вычисляем координату след. элемента
            NNodeList preResult = inputs.Count == 0 ||
                                  (outputs.Count > 0 &&
                                   ((Element)outputs[outputs.Count - 1]).Location.Y >
                                   ((Element)inputs[inputs.Count - 1]).Location.Y)
                                      ? outputs
                                      : inputs;
            // Fallback when no gap was found: the next pin goes 20 below the last element of
            // whichever sorted list reaches further down, inputs or outputs. If both lists are empty,
            // indexing Count - 1 throws, so this path needs at least one existing pin.
            return ((Element)preResult[preResult.Count - 1]).Location.Y + 20f;
        }

        #endregion

        #region Private Members
        
        /// <summary>
        /// Возвращает описание входных пинов
        /// </summary>
        /// <param name="inputCount">Количество входных пинов</param>
        /// <param name="isAnalog">True - если входы являются аналоговыми</param>
        /// <returns>Словарь индекс входа/описание входа</returns>
        private Dictionary<int, InOutDescription> GetInputsDescription(int inputCount, bool isAnalog)
        {
            var result = new Dictionary<int, InOutDescription>();
            //Если входы аналоговые то заголовок имеет шаблон AI
            string template = isAnalog
                                  ? "AI{0}\n#{1}"
                                  : "I{0}\n#{1}";
            for (int i = 0; i < inputCount; i++)
            {
                result[i] = new InOutDescription
                {
                    Title = String.Format(template, i + 1, _moduleInfo.SlotNumber + 1)
                };
            }

            return result;
        }

        /// <summary>
        /// Возвращает описание выходных пинов
        /// </summary>
        /// <param name="outputCount">Количество выходных пинов</param>
        /// <param name="isAnalog">True - если выходы являются аналоговыми</param>
        /// <returns>Словарь индекс выхода/описание выхода</returns>
        private Dictionary<int, InOutDescription> GetOutputsDescription(int outputCount, bool isAnalog)
        {
            var result = new Dictionary<int, InOutDescription>();
            //Если выходы аналоговые то заголовок имеет шаблон AQ
            string template = isAnalog
                                  ? "AQ{0}\n#{1}"
                                  : "Q{0}\n#{1}";
            for (int i = 0; i < outputCount; i++)
            {
                result[i] = new InOutDescription
                {
                    Title = String.Format(template, i + 1, _moduleInfo.SlotNumber + 1)
                };
            }

            return result;
        }

        #endregion

    }
}
