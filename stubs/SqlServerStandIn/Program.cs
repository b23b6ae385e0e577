// SQL Server stand-in for the tests (no registry serves SQL Server). A small TDS 7.4 server on 127.0.0.1 that
// speaks as much of the protocol as Mono's System.Data.SqlClient uses: PRELOGIN (no encryption), LOGIN7 (the
// Initial Catalog picks the database; any user and password are taken), SQL batches, RPC for sp_executesql and
// for stored procedures by name with output parameters (nvarchar, int and xml), result sets, row counts and errors. The SQL runs on
// SQLite (Microsoft.Data.Sqlite), one database file per database name, made from schema.sql when new; only the
// T-SQL forms the library sends are translated.
//
// usage: SqlServerStandIn PORT DATA_FOLDER
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

class Program
{
    static string DataFolder;
    static string Schema;

    static void Main(string[] args)
    {
        DataFolder = args[1];
        Directory.CreateDirectory(DataFolder);
        Schema = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql"));
        TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + args[0]);
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => new Session(client.GetStream()).Run()) { IsBackground = true }.Start();
        }
    }

    public static SqliteConnection OpenDatabase(string Name)
    {
        string file = Path.Combine(DataFolder, (Name == "" ? "master" : Name) + ".db");
        bool isNew = !File.Exists(file);
        SqliteConnection con = new SqliteConnection("Data Source=" + file);
        con.Open();
        if (isNew)
        {
            using SqliteCommand cmd = new SqliteCommand(Schema, con);
            cmd.ExecuteNonQuery();
        }
        return con;
    }
}

class Param
{
    public string Name;
    public bool Output;
    public byte Type;
    public int MaxLength;
    public object Value;
}

class Session
{
    const byte SELECT = 0xC1;
    readonly Stream Net;
    SqliteConnection Db;
    byte PacketId;

    public Session(Stream net) { Net = net; }

    public void Run()
    {
        try
        {
            while (true)
            {
                (byte type, byte[] msg) = ReadMessage();
                if (type == 0x12) PreLogin();
                else if (type == 0x10) Login(msg);
                else if (type == 0x01) Batch(msg);
                else if (type == 0x03) Rpc(msg);
                else throw new InvalidDataException("packet type " + type);
            }
        }
        catch (EndOfStreamException) { }
        catch (IOException) { }
        finally { Db?.Dispose(); Net.Dispose(); }
    }

    (byte, byte[]) ReadMessage()
    {
        MemoryStream msg = new MemoryStream();
        byte type, status;
        do
        {
            byte[] header = ReadExactly(8);
            type = header[0];
            status = header[1];
            msg.Write(ReadExactly(((header[2] << 8) | header[3]) - 8));
        } while ((status & 0x01) == 0);
        return (type, msg.ToArray());
    }

    byte[] ReadExactly(int count)
    {
        byte[] buffer = new byte[count];
        Net.ReadExactly(buffer, 0, count);
        return buffer;
    }

    void Send(byte[] message)
    {
        const int size = 4096 - 8;
        for (int offset = 0; offset == 0 || offset < message.Length; offset += size)
        {
            int length = Math.Min(size, message.Length - offset);
            bool last = offset + length >= message.Length;
            byte[] header = { 0x04, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, ++PacketId, 0 };
            Net.Write(header);
            Net.Write(message, offset, length);
        }
        Net.Flush();
    }

    void PreLogin()
    {
        // VERSION, ENCRYPTION = not supported, INSTOPT = 0, MARS = off.
        byte[][] options = { new byte[] { 13, 0, 0x0F, 0xA0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0 } };
        byte[] tokens = { 0, 1, 2, 4 };
        MemoryStream m = new MemoryStream();
        int offset = options.Length * 5 + 1;
        for (int i = 0; i < options.Length; i++)
        {
            m.Write(new byte[] { tokens[i], (byte)(offset >> 8), (byte)offset, 0, (byte)options[i].Length });
            offset += options[i].Length;
        }
        m.WriteByte(0xFF);
        foreach (byte[] option in options) m.Write(option);
        Send(m.ToArray());
    }

    void Login(byte[] msg)
    {
        int offset = BitConverter.ToUInt16(msg, 68), length = BitConverter.ToUInt16(msg, 70);
        string database = Encoding.Unicode.GetString(msg, offset, length * 2);
        Db = Program.OpenDatabase(database);

        MemoryStream m = new MemoryStream();
        BinaryWriter w = new BinaryWriter(m);
        byte[] db = BVarChar(database);
        w.Write((byte)0xE3); w.Write((ushort)(2 + db.Length)); w.Write((byte)1); w.Write(db); w.Write((byte)0);
        // SQL collation Latin1_General_CI_AS.
        w.Write((byte)0xE3); w.Write((ushort)8); w.Write((byte)7); w.Write((byte)5); w.Write(Collation); w.Write((byte)0);
        byte[] name = BVarChar("SqlServerStandIn");
        w.Write((byte)0xAD); w.Write((ushort)(1 + 4 + name.Length + 4)); w.Write((byte)1);
        w.Write(new byte[] { 0x74, 0, 0, 4 }); w.Write(name); w.Write(new byte[] { 13, 0, 0x0F, 0xA0 });
        w.Write(Done(0xFD, 0, 0, 0));
        Send(m.ToArray());
    }

    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

    void Batch(byte[] msg)
    {
        int start = BitConverter.ToInt32(msg, 0);
        string sql = Encoding.Unicode.GetString(msg, start, msg.Length - start);
        Send(Execute(sql, new List<Param>(), 0xFD));
    }

    void Rpc(byte[] msg)
    {
        BinaryReader r = new BinaryReader(new MemoryStream(msg));
        r.ReadBytes(r.ReadInt32() - 4);
        ushort nameLength = r.ReadUInt16();
        // Only procedure ID 10 is read as sp_executesql; any other ID becomes "?" and is then
        // looked up by that name, whereas SQL Server also runs other procedures by ID.
        string proc = nameLength == 0xFFFF ? (r.ReadUInt16() == 10 ? "sp_executesql" : "?") : Encoding.Unicode.GetString(r.ReadBytes(nameLength * 2));
        r.ReadUInt16();
        List<Param> parameters = new List<Param>();
        while (r.BaseStream.Position < r.BaseStream.Length)
        {
            parameters.Add(ReadParam(r));
        }

        if (proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
        {
            // Parameters 0 and 1 are the statement and its parameter declarations. The
            // declarations are skipped unread, so types come only from each sent value, unlike SQL
            // Server, which checks the values against them.
            Send(Execute((string)parameters[0].Value, parameters.Skip(2).ToList(), 0xFF));
        }
        else
        {
            Send(CallProcedure(proc, parameters));
        }
    }

    static Param ReadParam(BinaryReader r)
    {
        Param p = new Param { Name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2)) };
        p.Output = (r.ReadByte() & 1) == 1;
        p.Type = r.ReadByte();
        switch (p.Type)
        {
            case 0x26: // INTN
                p.MaxLength = r.ReadByte();
                byte length = r.ReadByte();
                byte[] data = r.ReadBytes(length);
                p.Value = length == 0 ? null : length == 8 ? BitConverter.ToInt64(data) : (object)BitConverter.ToInt32(data);
                break;
            case 0xE7: // NVARCHAR
                p.MaxLength = r.ReadUInt16();
                r.ReadBytes(5);
                byte[] text = p.MaxLength == 0xFFFF ? ReadPlp(r) : ReadUShortBytes(r);
                p.Value = text == null ? null : Encoding.Unicode.GetString(text);
                break;
            case 0xF1: // XML
                if (r.ReadByte() != 0) throw new NotSupportedException("XML schema");
                byte[] xml = ReadPlp(r);
                p.Value = xml == null ? null : Encoding.Unicode.GetString(xml).TrimStart('\uFEFF');
                break;
            default:
                throw new NotSupportedException("parameter type 0x" + p.Type.ToString("X2"));
        }
        return p;
    }

    static byte[] ReadUShortBytes(BinaryReader r)
    {
        ushort length = r.ReadUInt16();
        return length == 0xFFFF ? null : r.ReadBytes(length);
    }

    static byte[] ReadPlp(BinaryReader r)
    {
        if (r.ReadUInt64() == ulong.MaxValue) return null;
        MemoryStream m = new MemoryStream();
        for (int chunk = r.ReadInt32(); chunk > 0; chunk = r.ReadInt32()) m.Write(r.ReadBytes(chunk));
        return m.ToArray();
    }

    // T-SQL forms the library sends that SQLite spells otherwise.
    public static string Translate(string sql)
    {
        sql = Regex.Replace(sql, @"\bTruncate\s+Table\b", "DELETE FROM", RegexOptions.IgnoreCase);
        sql = Regex.Replace(sql, @"\bIsNull\s*\(", "IFNULL(", RegexOptions.IgnoreCase);
        Match m;
        while ((m = Regex.Match(sql, @"\bConvert\s*\(\s*(Int|N?Varchar\s*\(\s*\d+\s*\))\s*,", RegexOptions.IgnoreCase)).Success)
        {
            int depth = 1, end = m.Index + m.Length;
            for (; depth > 0; end++) depth += sql[end] == '(' ? 1 : sql[end] == ')' ? -1 : 0;
            string type = m.Groups[1].Value.StartsWith("Int", StringComparison.OrdinalIgnoreCase) ? "INTEGER" : "TEXT";
            sql = sql.Substring(0, m.Index) + "CAST(" + sql.Substring(m.Index + m.Length, end - 1 - m.Index - m.Length) + " AS " + type + ")" + sql.Substring(end);
        }
        return sql;
    }

    SqliteCommand Command(string sql, List<Param> parameters)
    {
        SqliteCommand cmd = new SqliteCommand(Translate(sql), Db);
        foreach (Param p in parameters) cmd.Parameters.AddWithValue(p.Name, p.Value ?? DBNull.Value);
        return cmd;
    }

    // A batch (DONE tokens) or sp_executesql (DONEINPROC, then DONEPROC): each row set, then the rows changed.
    byte[] Execute(string sql, List<Param> parameters, byte doneToken)
    {
        MemoryStream m = new MemoryStream();
        try
        {
            using SqliteCommand cmd = Command(sql, parameters);
            using SqliteDataReader reader = cmd.ExecuteReader();
            do
            {
                if (reader.FieldCount == 0) continue;
                List<object[]> rows = new List<object[]>();
                while (reader.Read())
                {
                    object[] row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    rows.Add(row);
                }
                WriteRows(m, reader, rows);
                m.Write(Done(doneToken, 0x11, SELECT, rows.Count));
            } while (reader.NextResult());
            int changed = reader.RecordsAffected;
            if (doneToken == 0xFF)
            {
                if (changed >= 0) m.Write(Done(0xFF, 0x11, 0, changed));
                m.Write(ReturnStatus());
                m.Write(Done(0xFE, 0, 0, 0));
            }
            else
            {
                m.Write(Done(0xFD, (ushort)(changed >= 0 ? 0x10 : 0), 0, Math.Max(changed, 0)));
            }
        }
        catch (Exception ex)
        {
            m.Write(Error(ex.Message));
            m.Write(Done(doneToken == 0xFF ? (byte)0xFE : (byte)0xFD, 0x02, 0, 0));
        }
        return m.ToArray();
    }

    byte[] CallProcedure(string proc, List<Param> parameters)
    {
        MemoryStream m = new MemoryStream();
        try
        {
            using SqliteCommand find = new SqliteCommand("SELECT Body FROM StandIn_Procedures WHERE Name = @Name", Db);
            find.Parameters.AddWithValue("@Name", proc);
            // Procedures here are SQL bodies stored as rows of StandIn_Procedures and run like any
            // other statement, not stored procedures that SQL Server compiles and keeps.
            string body = find.ExecuteScalar() as string ?? throw new InvalidOperationException("Could not find stored procedure '" + proc + "'.");

            using SqliteCommand cmd = Command(body, parameters);
            using SqliteDataReader reader = cmd.ExecuteReader();
            Dictionary<string, object> last = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            do
            {
                while (reader.Read())
                {
                    for (int i = 0; i < reader.FieldCount; i++) last[reader.GetName(i)] = reader.GetValue(i);
                }
            } while (reader.NextResult());

            m.Write(ReturnStatus());
            for (int i = 0; i < parameters.Count; i++)
            {
                Param p = parameters[i];
                if (!p.Output) continue;
                // An output parameter takes the column of the same name (without @) from the last
                // row any result set returned, or keeps the value sent in. SQL Server instead sets
                // it from the procedure's own assignment.
                object value = last.TryGetValue(p.Name.TrimStart('@'), out object found) ? found : p.Value;
                m.Write(ReturnValue(i, p, value));
            }
            m.Write(Done(0xFE, 0x10, 0, Math.Max(reader.RecordsAffected, 0)));
        }
        catch (Exception ex)
        {
            m.Write(Error(ex.Message));
            m.Write(Done(0xFE, 0x02, 0, 0));
        }
        return m.ToArray();
    }

    // Each column is bigint or nvarchar(max), by the values it holds.
    static void WriteRows(MemoryStream m, SqliteDataReader reader, List<object[]> rows)
    {
        BinaryWriter w = new BinaryWriter(m);
        byte[] types = new byte[reader.FieldCount];
        w.Write((byte)0x81); w.Write((ushort)reader.FieldCount);
        for (int i = 0; i < types.Length; i++)
        {
            IEnumerable<object> values = rows.Select(r => r[i]).Where(v => v != DBNull.Value);
            types[i] = values.Any() && values.All(v => v is long) ? (byte)0x26 : (byte)0xE7;
            w.Write(0); w.Write((ushort)1); w.Write(types[i]);
            if (types[i] == 0xE7) { w.Write((ushort)0xFFFF); w.Write(Collation); } else w.Write((byte)8);
            w.Write(BVarChar(reader.GetName(i)));
        }
        foreach (object[] row in rows)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < row.Length; i++) WriteValue(w, types[i], types[i] == 0xE7 ? 0xFFFF : 8, row[i]);
        }
    }

    static void WriteValue(BinaryWriter w, byte type, int maxLength, object value)
    {
        if (type == 0x26)
        {
            if (value == null || value == DBNull.Value) { w.Write((byte)0); return; }
            w.Write((byte)maxLength);
            if (maxLength == 8) w.Write(Convert.ToInt64(value));
            else w.Write(Convert.ToInt32(value));
            return;
        }
        byte[] text = value == null || value == DBNull.Value ? null : Encoding.Unicode.GetBytes(value.ToString());
        if (maxLength != 0xFFFF)
        {
            w.Write(text == null ? (ushort)0xFFFF : (ushort)text.Length);
            if (text != null) w.Write(text);
            return;
        }
        if (text == null) { w.Write(ulong.MaxValue); return; }
        w.Write((ulong)text.Length);
        if (text.Length > 0) { w.Write(text.Length); w.Write(text); }
        w.Write(0);
    }

    static byte[] ReturnValue(int ordinal, Param p, object value)
    {
        MemoryStream m = new MemoryStream();
        BinaryWriter w = new BinaryWriter(m);
        bool isInt = p.Type == 0x26;
        w.Write((byte)0xAC); w.Write((ushort)ordinal); w.Write(BVarChar(p.Name)); w.Write((byte)1); w.Write(0); w.Write((ushort)0);
        if (isInt) { w.Write((byte)0x26); w.Write((byte)p.MaxLength); }
        else { w.Write((byte)0xE7); w.Write((ushort)p.MaxLength); w.Write(Collation); }
        WriteValue(w, isInt ? (byte)0x26 : (byte)0xE7, p.MaxLength, value);
        return m.ToArray();
    }

    static byte[] ReturnStatus()
    {
        // The return status is always 0, whatever the procedure did, whereas SQL Server sends the
        // procedure's RETURN value.
        return new byte[] { 0x79, 0, 0, 0, 0 };
    }

    static byte[] Error(string message)
    {
        MemoryStream m = new MemoryStream();
        BinaryWriter w = new BinaryWriter(m);
        byte[] text = Encoding.Unicode.GetBytes(message), server = BVarChar("SqlServerStandIn");
        w.Write((byte)0xAA); w.Write((ushort)(4 + 1 + 1 + 2 + text.Length + server.Length + 1 + 4));
        w.Write(50000); w.Write((byte)1); w.Write((byte)16);
        w.Write((ushort)message.Length); w.Write(text); w.Write(server); w.Write((byte)0); w.Write(1);
        return m.ToArray();
    }

    static byte[] Done(byte token, ushort status, ushort command, long count)
    {
        MemoryStream m = new MemoryStream();
        BinaryWriter w = new BinaryWriter(m);
        w.Write(token); w.Write(status); w.Write(command); w.Write(count);
        return m.ToArray();
    }

    static byte[] BVarChar(string text)
    {
        return new[] { (byte)text.Length }.Concat(Encoding.Unicode.GetBytes(text)).ToArray();
    }
}
