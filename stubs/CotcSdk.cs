// Stand-in for the cloud backend SDK (CotcSdk) and its server: an in-process server whose accounts,
// balances, values and scores live in one JSON file, $COTC_STANDIN_FILE (default
// ~/.local/share/cotc-standin/server.json). Each answer comes back in a later frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

namespace CotcSdk
{
    public class CotcGameObject : MonoBehaviour
    {
        public Promise<Cloud> GetCloud() => new(() => new Cloud());
    }

    /// <summary>The work is done when asked; Done hands its answer on in a later frame, never inside the call.</summary>
    public class Promise<T>
    {
        readonly T value;
        readonly Exception error;

        internal Promise(Func<T> work)
        {
            try { value = work(); }
            catch (CotcException e) { error = e; }
        }

        public void Done(Action<T> onSuccess, Action<Exception> onError = null) =>
            Engine.Later(() =>
            {
                if (error == null) onSuccess(value);
                else onError?.Invoke(error);
            });
    }

    public class CotcException : Exception
    {
        public string ErrorCode { get; }
        public int HttpStatusCode { get; }
        public string ErrorInformation { get; }

        public CotcException(string errorCode, int httpStatusCode, string errorInformation) : base(errorCode)
        {
            ErrorCode = errorCode;
            HttpStatusCode = httpStatusCode;
            ErrorInformation = errorInformation;
        }
    }

    public record Done(bool Successful);

    public record TransactionResult(Bundle Balance);

    public record PostedGameScore(int Rank);

    public record Score(int Rank, long Value, Bundle GamerInfo);

    public class PagedList<T> : List<T>
    {
    }

    public enum ScoreOrder
    {
        HighToLow,
        LowToHigh
    }

    /// <summary>
    /// The server's data, read from its file for each call and written back when the call changed it;
    /// a file that can't be parsed answers as an unreachable server.
    /// </summary>
    class Server
    {
        public class Account
        {
            public string Secret, GamerId, Name;
            public Dictionary<string, long> Balance = new();
            public Dictionary<string, string> Values = new();
            public Dictionary<string, long> Scores = new();
        }

        public Dictionary<string, Account> Accounts = new();
        public Dictionary<string, ScoreOrder> Boards = new();

        static readonly JsonSerializerOptions Options = new() { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        static string FilePath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("COTC_STANDIN_FILE");
                return string.IsNullOrEmpty(path)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "cotc-standin", "server.json")
                    : path;
            }
        }

        public static TResult Use<TResult>(Func<Server, TResult> work)
        {
            var file = FilePath;
            var before = File.Exists(file) ? File.ReadAllText(file) : null;
            Server server;
            try { server = before != null ? JsonSerializer.Deserialize<Server>(before, Options) : new Server(); }
            catch (JsonException) { throw new CotcException("NetworkError", 0, "{\"message\":\"The server could not be read\"}"); }
            var result = work(server);
            var after = JsonSerializer.Serialize(server, Options);
            if (after == before) return result;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            File.WriteAllText(file, after);
            return result;
        }

        public Account Of(string gamerId) => Accounts.Values.First(a => a.GamerId == gamerId);

        /// <summary>Each gamer's best on the board, best first.</summary>
        public List<Account> Ranked(string board)
        {
            var ranked = Accounts.Values.Where(a => a.Scores.ContainsKey(board)).OrderByDescending(a => a.Scores[board]).ToList();
            if (Boards.GetValueOrDefault(board) == ScoreOrder.LowToHigh) ranked.Reverse();
            return ranked;
        }

        public int Rank(string board, long value) =>
            1 + Accounts.Values.Count(a => a.Scores.TryGetValue(board, out var s) && (Boards.GetValueOrDefault(board) == ScoreOrder.HighToLow ? s > value : s < value));
    }

    public class Cloud
    {
        /// <summary>Creates the account on its first login; a wrong secret is refused with 401.</summary>
        public Promise<Gamer> Login(string network, string networkId, string networkSecret) => new(() => Server.Use(server =>
        {
            if (!server.Accounts.TryGetValue(networkId, out var account))
                server.Accounts[networkId] = account = new Server.Account { Secret = networkSecret, GamerId = Guid.NewGuid().ToString("N")[..24], Name = "Guest" };
            else if (account.Secret != networkSecret)
                throw new CotcException("LoginError", 401, "{\"name\":\"BadUserCredentials\",\"message\":\"Login failed\"}");
            var data = Bundle.CreateObject("gamer_id", account.GamerId);
            data["network"] = network;
            data["servertime"] = DateTime.UtcNow.ToString("o");
            data["profile"] = Bundle.CreateObject("displayName", account.Name);
            return new Gamer(account.GamerId, data);
        }));
    }

    public class Gamer
    {
        readonly Bundle data;

        internal Gamer(string gamerId, Bundle data)
        {
            GamerId = gamerId;
            this.data = data;
        }

        public string GamerId { get; }
        public Bundle this[string key] => data[key];
        public GamerProfile Profile => new(GamerId);
        public GamerTransactions Transactions => new(GamerId);
        public GamerVfs GamerVfs => new(GamerId);
        public GamerScores Scores => new(GamerId);
        public override string ToString() => data.ToString();
    }

    public class GamerProfile
    {
        readonly string id;
        internal GamerProfile(string id) => this.id = id;

        public Promise<Done> Set(Bundle data) => new(() => Server.Use(server =>
        {
            if (data.Has("displayName")) server.Of(id).Name = data["displayName"];
            return new Done(true);
        }));
    }

    public class GamerTransactions
    {
        readonly string id;
        internal GamerTransactions(string id) => this.id = id;

        /// <summary>
        /// This stub ignores the domain and returns itself, so every domain shares one balance. The
        /// CotcSdk call selects the named domain.
        /// </summary>
        public GamerTransactions Domain(string domain) => this;

        /// <summary>Adds each value of the transaction to its balance.</summary>
        public Promise<TransactionResult> Post(Bundle transaction) => new(() => Server.Use(server =>
        {
            var balance = server.Of(id).Balance;
            foreach (var key in transaction.Keys) balance[key] = balance.GetValueOrDefault(key) + transaction[key].AsInt();
            return new TransactionResult(Bundle.Of(balance));
        }));

        public Promise<Bundle> Balance() => new(() => Server.Use(server => Bundle.Of(server.Of(id).Balance)));
    }

    public class GamerVfs
    {
        readonly string id;
        internal GamerVfs(string id) => this.id = id;

        /// <summary>
        /// The domain is ignored here, so values from every domain share one store. The CotcSdk
        /// call scopes values to the named domain.
        /// </summary>
        public GamerVfs Domain(string domain) => this;

        /// <summary>Answers {"result": {key: value}}; a key never set is an error.</summary>
        public Promise<Bundle> GetValue(string key) => new(() => Server.Use(server =>
        {
            if (!server.Of(id).Values.TryGetValue(key, out var json))
                throw new CotcException("BadRequest", 404, "{\"name\":\"KeyNotFound\",\"key\":\"" + key + "\"}");
            var value = Bundle.CreateObject();
            value[key] = Bundle.FromJson(json);
            return Bundle.CreateObject("result", value);
        }));

        public Promise<Done> SetValue(string key, Bundle value) => new(() => Server.Use(server =>
        {
            server.Of(id).Values[key] = value.ToString();
            return new Done(true);
        }));
    }

    public class GamerScores
    {
        readonly string id;
        internal GamerScores(string id) => this.id = id;

        /// <summary>
        /// The domain is ignored here, so boards from every domain share one namespace. The CotcSdk
        /// call scopes scores to the named domain.
        /// </summary>
        public GamerScores Domain(string domain) => this;

        /// <summary>Keeps the gamer's best for the order and answers its rank.</summary>
        public Promise<PostedGameScore> Post(long score, string board, ScoreOrder order, string scoreInfo, bool forceSave) => new(() => Server.Use(server =>
        {
            server.Boards[board] = order;
            var scores = server.Of(id).Scores;
            if (forceSave || !scores.TryGetValue(board, out var best) || (order == ScoreOrder.HighToLow ? score > best : score < best))
                scores[board] = score;
            return new PostedGameScore(server.Ranked(board).FindIndex(a => a.GamerId == id) + 1);
        }));

        public Promise<PagedList<Score>> BestHighScores(string board, int count, int page) => new(() => Server.Use(server =>
        {
            var list = new PagedList<Score>();
            var ranked = server.Ranked(board);
            for (int i = (page - 1) * count; i < Math.Min(ranked.Count, page * count); i++)
                list.Add(new Score(i + 1, ranked[i].Scores[board], Bundle.CreateObject("profile", Bundle.CreateObject("displayName", ranked[i].Name))));
            return list;
        }));

        public Promise<int> GetRank(long score, string board) => new(() => Server.Use(server => server.Rank(board, score)));
    }

    /// <summary>A JSON value: an object, a string or a number.</summary>
    public class Bundle
    {
        static readonly JsonSerializerOptions Options = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        readonly JsonNode node;

        Bundle(JsonNode node) => this.node = node;
        public Bundle(string value) => node = JsonValue.Create(value);
        public Bundle(long value) => node = JsonValue.Create(value);

        public static Bundle CreateObject() => new(new JsonObject());

        public static Bundle CreateObject(string key, Bundle value)
        {
            var bundle = CreateObject();
            bundle[key] = value;
            return bundle;
        }

        internal static Bundle FromJson(string json) => new(JsonNode.Parse(json));
        internal static Bundle Of(Dictionary<string, long> values) => new(JsonSerializer.SerializeToNode(values));
        internal IEnumerable<string> Keys => node is JsonObject o ? o.Select(p => p.Key).ToList() : Enumerable.Empty<string>();

        public Bundle this[string key]
        {
            get => new(node is JsonObject o ? o[key] : null);
            set => ((JsonObject)node)[key] = value?.node?.DeepClone();
        }

        public bool Has(string key) => node is JsonObject o && o.ContainsKey(key);
        public int AsInt(int defaultValue = 0) => node is JsonValue v && v.TryGetValue(out long l) ? (int)l : defaultValue;

        public static implicit operator Bundle(string value) => new(value);
        public static implicit operator Bundle(int value) => new(value);
        public static implicit operator string(Bundle b) => b?.node is JsonValue v && v.TryGetValue(out string s) ? s : b?.node?.ToJsonString(Options);
        public static implicit operator int(Bundle b) => b.AsInt();
        public override string ToString() => node?.ToJsonString(Options) ?? "null";
    }
}
