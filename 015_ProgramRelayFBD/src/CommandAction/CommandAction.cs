/*
 * Undo and redo entries for a diagram history: one entry flips a single property of an object
 * through reflection, and another bundles several entries into one transaction. Each property
 * entry holds the value to apply next. Applying it swaps that value with the current one, so the
 * same call serves both undo and redo. The group runs its entries forward inside one
 * BeginInit/EndInit pair on the view, and backward for undo.
 */
using System;
using System.Collections.Generic;
using ProgramRelayFBD.History;
using System.Diagnostics;
using Nevron.Diagram.WinForm;
using Nevron.Diagram;
using Jalmenex.ExternalInterfaces.History;
using ProgramRelayFBD;
using ICommand = ProgramRelayFBD.History.ICommand;


namespace CommandAction
{
    /// <summary>
    /// Действие: изменение свойств
    /// </summary>
    class PropertyChangedAction : ICommand
    {
        /// <summary>
        /// Target object of any type, because the property is looked up by name at run time.
        /// </summary>
        private object shape;
        /// <summary>
        /// Holds the property name and the value that the next Execute applies; Execute then
        /// overwrites that value with the one it replaced.
        /// </summary>
        private StateProperty state;

        /// <summary>
        /// Создает историческую запись об изменении свойств указанной формы
        /// </summary>
        /// <param name="shape"></param>
        /// <param name="state"></param>
        public PropertyChangedAction(object shape, StateProperty state)
        {
            this.shape = shape;
            this.state = state;
        }

        #region ICommand Members

        public bool Execute()
        {
            
            Type type = shape.GetType();
            
            // Looks the property up by name on the runtime type, public or not; if nothing
            // matches, Execute changes nothing and still returns true.
            System.Reflection.PropertyInfo prop = 
                type.GetProperty(state.Name, 
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
            
            if (prop != null)
            {
                object currentValue = prop.GetValue(shape, null);               
                
                // Equal values skip the setter, but the swap below still runs.
                if (!Object.Equals(currentValue, state.Value))
                {
                    try
                    {
                        prop.SetValue(shape, state.Value, null);
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine("!!! HISTORY !!! " + e.Message);
                    }
                        

                }

            // This swap keeps the replaced value for the next call. For example, if the property
            // is 20 and the state holds 10, one call sets 10 and stores 20, and the next call sets
            // 20 and stores 10.
            state.Value = currentValue;

            }

            return true;         
        }

     

        public bool UnExecute()
        {
            // Undo is the same swap as redo, because each call restores whatever the previous call
            // replaced.
            return Execute();
        }

        #endregion
    } 


    /// <summary>
    /// Транзакция (несколько действий)
    /// </summary>
    class GroupAction : ICommand
    {
        private string name;
        private List<ICommand> commands;
        /// <summary>
        /// View whose BeginInit/EndInit pair brackets the whole run of entries.
        /// </summary>
        private DrawingView view;

        /// <summary>
        /// Создает новую группу
        /// </summary>
        /// <param name="name"></param>
        /// <param name="view"></param>
        public GroupAction(string name, DrawingView view)
        {
            this.view = view;
            this.name = name;
            commands = new List<ICommand>();
        }

        /// <summary>
        /// Список команд
        /// </summary>
        public List<ICommand> Commands
        {
            get { return commands; }
        }       

        /// <summary>
        /// Метод выполнения
        /// </summary>
        /// <returns></returns>
        public bool Execute()
        {
            // Entries run in insertion order between BeginInit and EndInit on the view, and a
            // false result stops the run at once.
            view.BeginInit();
            foreach (ICommand command in commands)
            {
                if (command.Execute() == false)
                {
                    return false;
                }
            }
            view.EndInit();
            return true;
        }

        /// <summary>
        /// Отмена
        /// </summary>
        /// <returns></returns>
        public bool UnExecute()
        {
            // Reverses the list in place so entries are undone last-first; for example, A, B, C is
            // undone as C, B, A. The second Reverse restores the order so that a later Execute
            // redoes them first-to-last.
            commands.Reverse();
            view.BeginInit();
            foreach (ICommand command in commands)
            {
                if (command.UnExecute() == false)
                {
                    return false;
                }
            }
            view.EndInit();

            commands.Reverse();
            return true;
        }

        /// <summary>
        /// Код преобразования типа в строку
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return name;
        }
    }

}
