/*
 * Result envelopes that share the ret, errcode and msg fields. ResultEntity<T> adds a data payload
 * and defaults to ret 0, errcode 0 and msg "success". ErrorEntity defaults to ret 1 and errcode 1,
 * with a message from the caller.
 */
namespace TorneBex.DJTool
{
    public class ResultBase
    {
        public int ret { get; set; }


        public int errcode { get; set; }


        public string msg { get; set; }
    }

    /// <summary>
    /// T is limited to reference types, so data stays null when the parameterless constructor is
    /// used.
    /// </summary>
    public class ResultEntity<T> : ResultBase where T : class
    {
        public ResultEntity()
        {
            this.ret = 0;
            this.errcode = 0;
            this.msg = "success";
        }

        public ResultEntity(T _data)
        {
            this.ret = 0;
            this.errcode = 0;
            this.msg = "success";
            this.data = _data;
        }

        public ResultEntity(int _ret, int _errcode, string _msg, T _data)
        {
            this.ret = _ret;
            this.errcode = _errcode;
            this.msg = _msg;
            this.data = _data;
        }

        public T data { get; set; }
    }

    public class ErrorEntity : ResultBase
    {
        public ErrorEntity(string _msg)
        {
            this.ret = 1;
            this.errcode = 1;
            this.msg = _msg;
        }

        /// <summary>
        /// Lets a caller set its own codes. Nothing stops ret or errcode from being 0 here, so a
        /// success-looking error is possible.
        /// </summary>
        public ErrorEntity(int _ret, int _errcode, string _msg)
        {
            this.ret = _ret;
            this.errcode = _errcode;
            this.msg = _msg;
        }
    }
}
