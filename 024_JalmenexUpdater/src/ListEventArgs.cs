namespace Jalmenex.Updater;

/// <summary>
/// Предоставляет данные для событий, которые включают в себя список элементов типа <typeparamref name="T"/>.
/// </summary>
public class ListEventArgs<T> : EventArgs
{
	private readonly IList<T> list;

	/// <summary>
	/// Получает список элементов, связанных с событием.
	/// </summary>
	public IList<T> List
	{
		get
		{
			return list;
		}
	}

	/// <summary>
	/// Инициализирует новый экземпляр класса <see cref="ListEventArgs{T}"/> с заданным списком элементов.
	/// </summary>
	public ListEventArgs(IList<T> list)
	{
		this.list = list;
	}
}
