/*
 * Thin wrappers that turn an object into a JSON string and back with JavaScriptSerializer,
 * creating a new serializer on each call so nothing is shared between calls.
 */
using System.Web.Script.Serialization;

namespace TorneBex.DJTool.code.tool
{
    public class JsonHelper
    {
        /// <summary>
        /// JavaScriptSerializer
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entity"></param>
        /// <returns></returns>
        public static string JsonSerializer<T>(T entity)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            return serializer.Serialize(entity);
        }

        /// <summary>
        /// JavaScriptSerializer
        /// </summary>
        public static T JsonDeserialize<T>(string jsonString)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // T decides the type the JSON text is read into.
            return serializer.Deserialize<T>(jsonString);
        }
    }
}
