// Stand-in for Firebase.Firestore of the Firebase bindings: a small store in memory, loaded from the JSON file named by FIRESTORE_DATA, which keeps what the app writes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using Android.Gms.Tasks;
using Android.Runtime;

namespace Firebase.Firestore
{
    public interface IEventListener
    {
        void OnEvent(Java.Lang.Object obj, FirebaseFirestoreException error);
    }

    public interface IListenerRegistration
    {
        void Remove();
    }

    public class FirebaseFirestoreException : Exception
    {
    }

    public class FirebaseFirestore : Java.Lang.Object
    {
        private static FirebaseFirestore instance;

        private readonly Dictionary<string, CollectionReference> collections = new Dictionary<string, CollectionReference>();

        private readonly string path;

        public static FirebaseFirestore Instance => instance ?? (instance = new FirebaseFirestore());

        private FirebaseFirestore()
        {
            path = Environment.GetEnvironmentVariable("FIRESTORE_DATA");
            // Without an existing FIRESTORE_DATA file this stub starts empty and keeps writes only
            // in memory for the life of the process, unlike Firestore, which syncs them to its
            // backend.
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                path = null;
                return;
            }
            using (var json = JsonDocument.Parse(File.ReadAllText(path)))
            {
                foreach (var collection in json.RootElement.EnumerateObject())
                {
                    var reference = Collection(collection.Name);
                    foreach (var document in collection.Value.EnumerateObject())
                    {
                        var data = new Dictionary<string, Java.Lang.Object>();
                        foreach (var field in document.Value.EnumerateObject())
                        {
                            data[field.Name] = ToJava(field.Value);
                        }
                        reference.Documents.Add(new DocumentSnapshot(document.Name, data));
                    }
                }
            }
        }

        public CollectionReference Collection(string collectionPath)
        {
            if (!collections.TryGetValue(collectionPath, out var collection))
            {
                collection = new CollectionReference();
                collections[collectionPath] = collection;
            }
            return collection;
        }

        // the server keeps the collections in the file that it loaded, in the same format
        internal void Save()
        {
            if (path == null)
            {
                return;
            }
            using (var stream = File.Create(path))
            using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                writer.WriteStartObject();
                foreach (var collection in collections)
                {
                    writer.WriteStartObject(collection.Key);
                    foreach (var document in collection.Value.Documents)
                    {
                        writer.WriteStartObject(document.Id);
                        foreach (var field in document.Data)
                        {
                            writer.WritePropertyName(field.Key);
                            WriteJava(writer, field.Value);
                        }
                        writer.WriteEndObject();
                    }
                    writer.WriteEndObject();
                }
                writer.WriteEndObject();
            }
        }

        private static void WriteJava(Utf8JsonWriter writer, Java.Lang.Object value)
        {
            switch (value)
            {
                case null:
                    writer.WriteNullValue();
                    break;
                case JavaList list:
                    writer.WriteStartArray();
                    foreach (Java.Lang.Object item in list)
                    {
                        WriteJava(writer, item);
                    }
                    writer.WriteEndArray();
                    break;
                case Timestamp timestamp:
                    writer.WriteStartObject();
                    writer.WriteNumber("seconds", timestamp.Seconds);
                    writer.WriteEndObject();
                    break;
                default:
                    writer.WriteStringValue(value.ToString());
                    break;
            }
        }

        private static Java.Lang.Object ToJava(JsonElement value)
        {
            switch (value.ValueKind)
            {
                case JsonValueKind.String:
                    return value.GetString();
                case JsonValueKind.Array:
                    var list = new JavaList();
                    foreach (var item in value.EnumerateArray())
                    {
                        list.Add(ToJava(item));
                    }
                    return list;
                case JsonValueKind.Object when value.TryGetProperty("seconds", out var seconds):
                    return new Timestamp(seconds.GetInt64());
                case JsonValueKind.Null:
                    return null;
                default:
                    // Numbers, booleans and maps without "seconds" throw here, so the data file
                    // can hold only strings, arrays, timestamps and nulls, unlike Firestore, which
                    // stores all of those field types.
                    throw new NotSupportedException("Unsupported Firestore value: " + value.GetRawText());
            }
        }
    }

    public class Query : Java.Lang.Object
    {
        internal CollectionReference Source { get; set; }

        internal List<KeyValuePair<string, Java.Lang.Object>> Filters { get; } = new List<KeyValuePair<string, Java.Lang.Object>>();

        internal Query()
        {
        }

        public Query WhereEqualTo(string field, Java.Lang.Object value)
        {
            var query = new Query { Source = Source };
            query.Filters.AddRange(Filters);
            query.Filters.Add(new KeyValuePair<string, Java.Lang.Object>(field, value));
            return query;
        }

        public IListenerRegistration AddSnapshotListener(IEventListener listener)
        {
            var registration = new ListenerRegistration(this, listener);
            Source.Registrations.Add(registration);
            var changes = Source.Documents.Where(Matches).Select(x => new DocumentChange(DocumentChange.Type.Added, x)).ToList();
            // The first snapshot reaches the listener before this method returns, on the caller's
            // thread, unlike Firestore, which delivers snapshots later through its own callbacks.
            listener.OnEvent(new QuerySnapshot(changes), null);
            return registration;
        }

        internal bool Matches(DocumentSnapshot document)
        {
            return Filters.All(x => document.Data.TryGetValue(x.Key, out var value) && Equals(value, x.Value));
        }
    }

    public class CollectionReference : Query
    {
        internal List<DocumentSnapshot> Documents { get; } = new List<DocumentSnapshot>();

        internal List<ListenerRegistration> Registrations { get; } = new List<ListenerRegistration>();

        internal CollectionReference()
        {
            Source = this;
        }

        public Task Add(Java.Lang.Object data)
        {
            // Data must be a HashMap here and any other object fails the cast, unlike Firestore,
            // which also takes other maps and plain objects.
            var document = new DocumentSnapshot(Guid.NewGuid().ToString("N").Substring(0, 20), new Dictionary<string, Java.Lang.Object>(((Java.Util.HashMap)data).Entries));
            Documents.Add(document);
            FirebaseFirestore.Instance.Save();
            // Listeners run synchronously inside Add, after the file is rewritten, unlike
            // Firestore, which raises these events asynchronously; Delete behaves the same way.
            Notify(DocumentChange.Type.Added, document);
            return new Task(true);
        }

        public DocumentReference Document(string documentPath)
        {
            return new DocumentReference(this, documentPath);
        }

        internal void Notify(DocumentChange.Type type, DocumentSnapshot document)
        {
            foreach (var registration in Registrations.ToList())
            {
                if (registration.Query.Matches(document))
                {
                    registration.Listener.OnEvent(new QuerySnapshot(new List<DocumentChange> { new DocumentChange(type, document) }), null);
                }
            }
        }
    }

    public class DocumentReference : Java.Lang.Object
    {
        private readonly CollectionReference collection;

        private readonly string id;

        internal DocumentReference(CollectionReference collection, string id)
        {
            this.collection = collection;
            this.id = id;
        }

        public Task Delete()
        {
            var document = collection.Documents.FirstOrDefault(x => x.Id == id);
            if (document != null)
            {
                collection.Documents.Remove(document);
                FirebaseFirestore.Instance.Save();
                collection.Notify(DocumentChange.Type.Removed, document);
            }
            return new Task(true);
        }
    }

    internal class ListenerRegistration : Java.Lang.Object, IListenerRegistration
    {
        public Query Query { get; }

        public IEventListener Listener { get; }

        public ListenerRegistration(Query query, IEventListener listener)
        {
            Query = query;
            Listener = listener;
        }

        public void Remove()
        {
            Query.Source.Registrations.Remove(this);
        }
    }

    public class QuerySnapshot : Java.Lang.Object
    {
        public IList<DocumentChange> DocumentChanges { get; }

        public QuerySnapshot(IList<DocumentChange> documentChanges)
        {
            DocumentChanges = documentChanges;
        }
    }

    public class DocumentChange : Java.Lang.Object
    {
        public class Type : Java.Lang.Object
        {
            public static readonly Type Added = new Type();
            public static readonly Type Modified = new Type();
            public static readonly Type Removed = new Type();

            private Type()
            {
            }
        }

        private readonly Type type;

        public DocumentSnapshot Document { get; }

        public DocumentChange(Type type, DocumentSnapshot document)
        {
            this.type = type;
            Document = document;
        }

        public new Type GetType()
        {
            return type;
        }
    }

    public class DocumentSnapshot : Java.Lang.Object
    {
        public string Id { get; }

        public IDictionary<string, Java.Lang.Object> Data { get; }

        public DocumentSnapshot(string id, IDictionary<string, Java.Lang.Object> data)
        {
            Id = id;
            Data = data;
        }
    }
}
