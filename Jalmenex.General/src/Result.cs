using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.General
{
    /// <summary>
    /// Outcome of an operation: a success, or a failure with the errors that explain it (a
    /// failure may carry none).
    /// </summary>
    public class Result
    {
        private static readonly Result _success = new Result(true, new string[0]);

        protected Result(bool isSuccess, IEnumerable<string> errors)
        {
            IsSuccess = isSuccess;
            Errors = errors.ToList();
        }

        public bool IsSuccess { get; }

        public IReadOnlyList<string> Errors { get; }

        /// <summary>
        /// The errors joined one to a line; empty for a success.
        /// </summary>
        public string Message => string.Join(System.Environment.NewLine, Errors);

        public static Result Success()
        {
            return _success;
        }

        public static Result Failure(params string[] errors)
        {
            return new Result(false, errors ?? new string[0]);
        }
    }

    /// <summary>
    /// Outcome that carries a value on success. A failure holds the default value.
    /// </summary>
    public class Result<T> : Result
    {
        private Result(bool isSuccess, T value, IEnumerable<string> errors) : base(isSuccess, errors)
        {
            Value = value;
        }

        public T Value { get; }

        public static Result<T> Success(T value)
        {
            return new Result<T>(true, value, new string[0]);
        }

        public new static Result<T> Failure(params string[] errors)
        {
            return new Result<T>(false, default, errors ?? new string[0]);
        }
    }
}
