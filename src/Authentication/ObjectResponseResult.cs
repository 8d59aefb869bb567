/*
 * Pairs a typed, read-only result object with its raw response text, both set once at
 * construction.
 */
namespace Evvinor.AuthServer.Authentication
{
    internal class ObjectResponseResult<T>
    {
        public ObjectResponseResult(T responseObject, string responseText)
        {
            Object = responseObject;
            Text = responseText;
        }

        public T Object { get; }

        public string Text { get; }
    }
}
