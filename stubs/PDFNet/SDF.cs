// Stand-in for PDFTron PDFNet (namespace pdftron.SDF): only the members WinOfflineReader calls.
using System.Collections.Generic;

namespace pdftron.SDF
{
    /// <summary>
    /// A PDF object: a dictionary of named entries, or a plain value (text, name, numbers).
    /// Annotations keep their data in one of these, so an Annot made from the same Obj reads the
    /// same data back.
    /// </summary>
    public class Obj
    {
        private readonly Dictionary<string, Obj> entries = new Dictionary<string, Obj>();
        internal object value;

        internal Obj()
        {
        }

        internal Obj(object value)
        {
            this.value = value;
        }

        /// <summary>
        /// The iterator's Value() is null when the entry is missing.
        /// </summary>
        public DictIterator Get(string key)
        {
            Obj found;
            entries.TryGetValue(key, out found);
            return new DictIterator(found);
        }

        public string GetAsPDFText()
        {
            return value as string ?? "";
        }

        public Obj PutRect(string key, double x1, double y1, double x2, double y2)
        {
            return Put(key, new double[] { x1, y1, x2, y2 });
        }

        public Obj PutName(string key, string name)
        {
            return Put(key, name);
        }

        internal Obj Put(string key, object entryValue)
        {
            Obj entry = new Obj(entryValue);
            entries[key] = entry;
            return entry;
        }

        internal object GetValue(string key)
        {
            Obj found;
            return entries.TryGetValue(key, out found) ? found.value : null;
        }
    }

    public class DictIterator
    {
        private readonly Obj current;

        internal DictIterator(Obj current)
        {
            this.current = current;
        }

        public Obj Value()
        {
            return current;
        }
    }

    public class SDFDoc
    {
        public enum SaveOptions
        {
        }
    }

    /// <summary>
    /// Base of the security handlers. PDFDoc.InitSecurityHandler asks the registered handler for
    /// authorization through GetAuthorizationData and calls AuthorizeFailed when it is refused.
    /// </summary>
    public class SecurityHandler
    {
        public enum Permission
        {
            e_doc_open,
            e_extract_content
        }

        private protected readonly Dictionary<Permission, bool> permissions = new Dictionary<Permission, bool>();

        protected SecurityHandler()
        {
        }

        protected SecurityHandler(SecurityHandler s)
        {
            foreach (var p in s.permissions)
                permissions[p.Key] = p.Value;
        }

        public virtual bool GetAuthorizationData(Permission p)
        {
            return false;
        }

        public virtual bool EditSecurityData(SDFDoc doc)
        {
            return false;
        }

        public virtual void AuthorizeFailed()
        {
        }

        public virtual SecurityHandler Clone()
        {
            return new SecurityHandler(this);
        }
    }

    /// <summary>
    /// Password security. InitPassword supplies the password that opens a document;
    /// ChangeUserPassword and SetPermission describe the protection a saved copy should get.
    /// </summary>
    public class StdSecurityHandler : SecurityHandler
    {
        private readonly int key_len;
        private readonly int enc_code;
        private string password = "";
        private string user_password = "";

        public StdSecurityHandler()
        {
        }

        public StdSecurityHandler(int key_len, int enc_code)
        {
            this.key_len = key_len;
            this.enc_code = enc_code;
        }

        public StdSecurityHandler(StdSecurityHandler s)
            : base(s)
        {
            key_len = s.key_len;
            enc_code = s.enc_code;
            password = s.password;
            user_password = s.user_password;
        }

        public void InitPassword(string password)
        {
            this.password = password;
        }

        public void ChangeUserPassword(string password)
        {
            user_password = password;
        }

        public void SetPermission(Permission p, bool value)
        {
            permissions[p] = value;
        }
    }

    public delegate SecurityHandler CreateDelegate(string name, int key_len, int enc_code);

    /// <summary>
    /// Makes a security handler when a document needs one; PDFDoc.InitSecurityHandler calls Create.
    /// </summary>
    public class SecurityDescriptor
    {
        internal CreateDelegate Create { get; }

        public SecurityDescriptor(string name, CreateDelegate create)
        {
            Create = create;
        }
    }

    /// <summary>
    /// Holds the security handlers registered by filter name ("Standard" for password security).
    /// </summary>
    public class SecurityManagerSingleton
    {
        private static readonly SecurityManagerSingleton instance = new SecurityManagerSingleton();
        private readonly Dictionary<string, SecurityDescriptor> handlers = new Dictionary<string, SecurityDescriptor>();

        private SecurityManagerSingleton()
        {
        }

        public static SecurityManagerSingleton Instance()
        {
            return instance;
        }

        public void RegisterSecurityHandler(string name, SecurityDescriptor descriptor)
        {
            lock (handlers)
                handlers[name] = descriptor;
        }

        internal SecurityDescriptor Find(string name)
        {
            lock (handlers)
            {
                SecurityDescriptor descriptor;
                handlers.TryGetValue(name, out descriptor);
                return descriptor;
            }
        }
    }
}
