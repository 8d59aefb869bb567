using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using Evvinor;

namespace Evvinor.AuthServer.Exceptions
{
    /// <summary>
    /// Error reply from the server, built by FromJson. Message uses the first filled of Errors,
    /// Title and Type.
    /// </summary>
    internal struct ExceptionObject
    {
        private static List<string> ConvertToErrors(JToken jsonToken)
        {
            if (jsonToken == null)
            {
                return null;
            }

            List<string> errors = new List<string>();

            // Both keys feed one list, "errors" entries first. A reply with neither key gives an
            // empty list, not null.
            ConvertToErrors(jsonToken["errors"], errors);
            ConvertToErrors(jsonToken["detail"], errors);

            return errors;
        }

        private static void ConvertToErrors(JToken jsonToken, List<string> errors)
        {
            if (jsonToken == null)
            {
                return;
            }

            // Recursing lets nested arrays flatten into the same list.
            if (jsonToken.Type == JTokenType.Array)
            {
                /*
                 * Pode ser que o token seja uma lista de erros, então é
                 * preciso iterar sobre todos os itens e adicioná-los.
                 */
                foreach (JToken error in jsonToken)
                {
                    ConvertToErrors(error, errors);
                }

                return;
            }
            else if (jsonToken.Type == JTokenType.Property)
            {
                /*
                 * Propriedade será mostrada no formato: {Propriedade}:{Valor}
                 *
                 * Será chamado o "AddAsString" e não o ToObject<TObject>() responsável
                 * por converter o valor da propriedade. Então não é necessário
                 * chamar o "return" ao final do bloco.
                 */
                JProperty property = jsonToken as JProperty;

                // Last is the property's value. For example {"Name":"is required"} gives "Name:is
                // required".
                AddAsString(string.Format("{0}:{1}", property.Name, property.Last));
            }
            else if (jsonToken.Type == JTokenType.Object)
            {
                // If walking the object fails, its whole text is added as one entry.
                try
                {
                    foreach (JToken item in jsonToken)
                    {
                        ConvertToErrors(item, errors);
                    }
                }
                catch
                {
                    AddAsString(jsonToken);
                }
            }
            else
            {
                // Strings, numbers and other scalars are added as their text.
                AddAsString(jsonToken);
            }

            // Brackets and line breaks are stripped from every entry, so array text ends up on one
            // line.
            void AddAsString(object value) => errors.Add((value?.ToString() ?? "").RemoveChars('[', ']', '\r', '\n'));
        }

        /// <summary>
        /// Lista de errors ocorridos no servidor da API.
        /// </summary>
        [JsonProperty("errors")]
        public List<string> Errors { get; set; }

        /// <summary>
        /// Quando a propriedade <see cref="Errors"/> não estiver preenchida, será usada a propriedade
        /// <see cref="Title"/> como um fallback. Caso a propriedade <see cref="Title"/> também não estiver preenchida,
        /// retornará a propriedade <see cref="Type"/>.
        /// </summary>
        [JsonProperty("message")]
        public string Message
        {
            get
            {
                // An empty list counts as unfilled and falls through to Title.
                if (Errors?.Count > 0)
                {
                    return Errors.Join(Environment.NewLine);
                }

                // Type is never null from FromJson, which sets "Exception" when the key is absent.
                if (string.IsNullOrWhiteSpace(Title))
                {
                    return Type;
                }

                return Title;
            }
        }

        /// <summary>
        /// Status HTTP retornado pelo servidor da API de autenticação.
        /// </summary>
        [JsonProperty("status")]
        public long Status { get; set; }

        /// <summary>
        /// Título do erro caso a propriedade <see cref="Errors"/> não esteja preenchida, esta será usada como fallback.
        /// </summary>
        [JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>
        /// Identificador único do rastreio do erro na API.
        /// </summary>
        [JsonProperty("traceId")]
        public string TraceId { get; set; }

        /// <summary>
        /// Tipo da exceção lançada pela API de autenticação.
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// Converte um JSON em uma instância de <see cref="ExceptionObject"/>.
        /// </summary>
        /// <param name="json">JSON de exceção retornado pelo servidor da API de autenticação</param>
        /// <exception cref="ArgumentException">O argumento <paramref name="json"/> não pode ser nulo ou espaço vazio.</exception>
        /// <returns>Instância de <see cref="ExceptionObject"/> convertido do JSON passado pelo parâmetro <paramref name="json"/></returns>
        public static ExceptionObject FromJson(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                throw new ArgumentException($"'{nameof(json)}' cannot be null or whitespace.", nameof(json));
            }

            var jobj = JsonConvert.DeserializeObject<JObject>(json);

            // A missing or non-numeric status leaves Status at 0 instead of failing.
            _ = long.TryParse(jobj["status"]?.ToString(), out long status);

            return new ExceptionObject
            {
                Status = status,
                Title = jobj["title"]?.ToString(),
                TraceId = jobj["traceId"]?.ToString(),
                Type = jobj["type"]?.ToString() ?? "Exception",
                Errors = ConvertToErrors(jobj)
            };
        }
    }
}
