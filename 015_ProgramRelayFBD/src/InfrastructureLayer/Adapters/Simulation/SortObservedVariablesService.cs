using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation.ViewModels;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation
{
    /// <summary>
    /// Предоставляет методы для сортировки псевдореальных переменных по различным критериям.
    /// </summary>
    internal sealed class SortObservedVariablesService
    {
        /// <summary>
        /// Сортирует псевдореальные переменные по имени в заданном направлении сортировки.
        /// </summary>
        /// <param name="variableViewModels">Псевдовещественные переменные для сортировки.</param>
        /// <param name="sortDirection">Направление сортировки.</param>
        /// <returns>Отсортированные переменные.</returns>
        public IReadOnlyList<BaseVariableViewModel> SortByName(IReadOnlyList<BaseVariableViewModel> variableViewModels, ListSortDirection sortDirection)
        {
            // Array element rows are left out here and re-inserted under their parent array later,
            // so each array and its elements stay together whatever the sort key.
            var regularVariableViewModels = GetRegularVariables(variableViewModels);
            var arrayViewModels = GetArrayVariables(variableViewModels);
            // First throws when no empty row is present, so every list passed in must contain
            // exactly one row whose VariableInfo is empty, and it is always appended last.
            var emptyVariable = GetEmptyVariable(variableViewModels);

            // Regular variables and arrays are sorted together by name, so an array takes its
            // alphabetical place among the plain variables.
            var sortedVariables = sortDirection == ListSortDirection.Ascending
                ? regularVariableViewModels.Union(arrayViewModels).OrderBy(item => item.Name).ToList()
                : regularVariableViewModels.Union(arrayViewModels).OrderByDescending(item => item.Name).ToList();

            AddArrayElements(sortedVariables, arrayViewModels);

            sortedVariables.Add(emptyVariable);
            return sortedVariables;
        }

        /// <summary>
        /// Сортирует псевдореальные переменные по значению в заданном направлении сортировки.
        /// </summary>
        /// <param name="variableViewModels">Псевдовещественные переменные для сортировки.</param>
        /// <param name="sortDirection">Направление сортировки.</param>
        /// <returns>Отсортированные переменные.</returns>
        public IReadOnlyList<BaseVariableViewModel> SortByValue(IReadOnlyList<BaseVariableViewModel> variableViewModels, ListSortDirection sortDirection)
        {
            var regularVariableViewModels = GetRegularVariables(variableViewModels);
            var arrayViewModels = GetArrayVariables(variableViewModels);
            var emptyVariable = GetEmptyVariable(variableViewModels);

            // Only regular variables are ordered by value; arrays keep their input order and
            // always follow the sorted regular variables in both directions.
            var sortedVariables = sortDirection == ListSortDirection.Ascending
                ? regularVariableViewModels.OrderBy(GetVariableValue).Union(arrayViewModels).ToList()
                : regularVariableViewModels.OrderByDescending(GetVariableValue).Union(arrayViewModels).ToList();

            AddArrayElements(sortedVariables, arrayViewModels);

            sortedVariables.Add(emptyVariable);
            return sortedVariables;
        }

        /// <summary>
        /// Сортирует псевдореальные переменные по типу в заданном направлении сортировки.
        /// </summary>
        /// <param name="variableViewModels">Псевдовещественные переменные для сортировки.</param>
        /// <param name="sortDirection">Направление сортировки.</param>
        /// <returns>Отсортированные переменные.</returns>
        public IReadOnlyList<BaseVariableViewModel> SortByType(IReadOnlyList<BaseVariableViewModel> variableViewModels, ListSortDirection sortDirection)
        {
            var regularVariableViewModels = GetRegularVariables(variableViewModels);
            var arrayViewModels = GetArrayVariables(variableViewModels);
            var emptyVariable = GetEmptyVariable(variableViewModels);

            // Ascending puts regular variables before arrays, and descending reverses the whole
            // order with arrays first, so the direction flips the groups as well as the keys.
            // Arrays are ordered by element type, then by length.
            var sortedVariables = sortDirection == ListSortDirection.Ascending
                ? regularVariableViewModels
                .OrderBy(item => item.VariableInfo.TypeVariable)
                .Union(arrayViewModels.OrderBy(item => item.ArrayType.ElementType).ThenBy(item => item.ArrayType.GetLength()))
                .ToList()
                : arrayViewModels
                .OrderByDescending(item => item.ArrayType.ElementType).ThenByDescending(item => item.ArrayType.GetLength())
                .Union(regularVariableViewModels.OrderByDescending(item => item.VariableInfo.TypeVariable))
                .ToList();

            AddArrayElements(sortedVariables, arrayViewModels);

            sortedVariables.Add(emptyVariable);
            return sortedVariables;
        }


        /// <summary>
        /// Получает переменные, не являющиеся массивами.
        /// </summary>
        /// <param name="variableViewModels">Список всех переменных.</param>
        /// <returns>Коллекция переменных, не являющихся массивами.</returns>
        private static IEnumerable<BaseVariableViewModel> GetRegularVariables(IReadOnlyList<BaseVariableViewModel> variableViewModels)
        {
            // The empty row is excluded so that it is never sorted and can be appended once at the
            // end.
            return variableViewModels.Where(item => item is VariableViewModel && !item.VariableInfo.IsEmpty);
        }

        /// <summary>
        /// Получает список переменных массивов.
        /// </summary>
        /// <param name="variableViewModels">Список всех переменных.</param>
        /// <returns>Список переменных массивов.</returns>
        private static List<ArrayVariableViewModel> GetArrayVariables(IReadOnlyList<BaseVariableViewModel> variableViewModels)
        {
            return variableViewModels.OfType<ArrayVariableViewModel>().ToList();
        }

        /// <summary>
        /// Получает пустую переменную из списка переменных.
        /// </summary>
        /// <param name="variableViewModels">Список всех переменных.</param>
        /// <returns>Пустая переменная.</returns>
        private static BaseVariableViewModel GetEmptyVariable(IReadOnlyList<BaseVariableViewModel> variableViewModels)
        {
            // Throws InvalidOperationException when no empty row exists.
            return variableViewModels.First(item => item.VariableInfo.IsEmpty);
        }

        /// <summary>
        /// Добавляет элементы массивов в отсортированный список переменных.
        /// </summary>
        /// <param name="sortedVariables">Отсортированный список переменных.</param>
        /// <param name="arrayViewModels">Список переменных массивов.</param>
        private static void AddArrayElements(List<BaseVariableViewModel> sortedVariables, List<ArrayVariableViewModel> arrayViewModels)
        {
            // Each array must already be in sortedVariables; if IndexOf returns -1, its elements
            // are inserted at index 0 instead. Indices are looked up again for every array because
            // earlier inserts shift later positions.
            foreach (var arrayVariable in arrayViewModels)
            {
                var arrayElements = arrayVariable.ElementViewModels;
                sortedVariables.InsertRange(sortedVariables.IndexOf(arrayVariable) + 1, arrayElements);
            }
        }

        /// <summary>
        /// Получает значение переменной.
        /// </summary>
        /// <param name="variableViewModel">Переменная.</param>
        /// <returns>Значение переменной.</returns>
        private static double GetVariableValue(BaseVariableViewModel variableViewModel)
        {
            // A value that does not parse as a double sorts as 0, so it falls among genuine zeros.
            return !double.TryParse(variableViewModel.Value.ToString(), out double result) ? 0 : result;
        }
    }
}
