/*
 * Stand-in for Microsoft SQL Server for this project's tests and hosts: one database (Initial Catalog)
 * kept as the SQLite file <dataFolder>/<name>.sqlite. Batches run on SQLite statement by statement;
 * CREATE PROCEDURE definitions are kept in the table _standin_procedures of that file and their
 * bodies run on SQLite with the call's @parameters bound. The T-SQL the project's scripts use is
 * translated: IF OBJECT_ID(...) IS NULL CREATE TABLE, DECLARE and SET of a text built with + and
 * QUOTENAME, EXEC sp_executesql, dbo. names and [db].dbo.<table> (that database's file attached by name).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>A failure reported to the client as an ERROR token (a SqlException there).</summary>
    public sealed class TdsError : Exception
    {
        public readonly int Number;

        public TdsError(int number, string message) : base(message)
        {
            Number = number;
        }
    }

    /// <summary>The rows of one SELECT with each column's name and declared type ("" for expressions).</summary>
    internal sealed class ResultSet
    {
        public string[] Names;
        public string[] Types;
        public readonly List<object[]> Rows = new List<object[]>();
    }

    /// <summary>What one statement gives back: a result set and/or a row count (DONE token).</summary>
    internal sealed class StatementResult
    {
        public ResultSet Rows;
        public ushort Command;
        public long Count;
        public bool Counted;
    }

    /// <summary>A parameter a client sends with an RPC call.</summary>
    internal sealed class SentParameter
    {
        public string Name;
        public object Value;
        public bool UseDefault;
    }

    internal sealed class SqlDatabase : IDisposable
    {
        private const string ProcTable = "_standin_procedures";
        private const RegexOptions Opt = RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant;
        private const string NamePattern = @"((?:\[[^\]]+\]|[\w#$]+)(?:\.(?:\[[^\]]+\]|[\w#$]+))*)";
        private static readonly Regex ProcHead = new Regex(@"^CREATE\s+PROC(?:EDURE)?\s+" + NamePattern, Opt);
        private static readonly Regex DropProc = new Regex(@"^(?:IF\b.*?\b)?DROP\s+PROC(?:EDURE)?\s+" + NamePattern + @"\s*$", Opt);
        private static readonly Regex SetOption = new Regex(@"^SET\s+(\w+)\s*(\w*)", Opt);
        private static readonly Regex ParamDecl = new Regex(@"^\s*(@\w+)\s+(?:AS\s+)?(.+?)\s*(?:=\s*(.*?))?\s*$", Opt);
        private static readonly Regex OuterBegin = new Regex(@"^BEGIN\b", Opt);
        private static readonly Regex OuterEnd = new Regex(@"\bEND\s*;?\s*$", Opt);
        private static readonly Regex CreateIfMissing = new Regex(@"^IF\s+OBJECT_ID\s*\(\s*N?'[^']*'\s*\)\s+IS\s+NULL\s+CREATE\s+TABLE\b", Opt);
        private static readonly Regex Declare = new Regex(@"^DECLARE\s+(@\w+)\s+[^=]+$", Opt);
        private static readonly Regex SetVariable = new Regex(@"^SET\s+(@\w+)\s*=(.+)$", Opt);
        private static readonly Regex ExecuteSql = new Regex(@"^EXEC(?:UTE)?\s+sp_executesql\s+(.+)$", Opt);
        // On the masked text (see Mask): a name qualified by dbo, with or without the database before it.
        private static readonly Regex DboName = new Regex(@"(?<![\w.])(?:(\w+)\.)?(\w+)\.(?=\w)", Opt);

        private readonly string folder;
        private readonly SqliteConnection connection;

        public readonly string Name;

        /// <summary>SET NOCOUNT ON: DONE tokens carry no row counts.</summary>
        public bool NoCount;

        public SqlDatabase(string folder, string name)
        {
            this.folder = folder;
            Name = name;
            connection = new SqliteConnection("Data Source=" + PathOf(name));
            connection.Open();
            Run("CREATE TABLE IF NOT EXISTS " + ProcTable + " (Name TEXT PRIMARY KEY COLLATE NOCASE, Params TEXT, Body TEXT)", null, null);
        }

        public void Dispose()
        {
            connection.Dispose();
        }

        private string PathOf(string name)
        {
            return Path.Combine(folder, name + ".sqlite");
        }

        /// <summary>Runs a SQL batch: one procedure definition, or statements separated by ';'.</summary>
        public void RunBatch(string text, List<StatementResult> results)
        {
            string sql = StripTrivia(text);
            Match head = ProcHead.Match(sql);
            if (head.Success)
            {
                DefineProcedure(Unquote(head.Groups[1].Value), sql.Substring(head.Length));
                return;
            }
            RunStatements(sql, null, results);
        }

        /// <summary>Runs a stored procedure with the parameters of an RPC call and the procedure's defaults.</summary>
        public void RunProcedure(string name, List<SentParameter> sent, List<StatementResult> results)
        {
            name = Unquote(name);
            List<StatementResult> found = new List<StatementResult>();
            Run("SELECT Params, Body FROM " + ProcTable + " WHERE Name = @Name", new Dictionary<string, object> { { "@Name", name } }, found);
            if (found[0].Rows.Rows.Count == 0)
            {
                throw new TdsError(2812, "Could not find stored procedure '" + name + "'.");
            }
            string body = (string)found[0].Rows.Rows[0][1];
            List<string[]> declared = ParseParameters((string)found[0].Rows.Rows[0][0]);
            Dictionary<string, object> args = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < sent.Count; i++)
            {
                string[] decl = string.IsNullOrEmpty(sent[i].Name) ? (i < declared.Count ? declared[i] : null)
                    : declared.Find(d => string.Equals(d[0], sent[i].Name, StringComparison.OrdinalIgnoreCase));
                if (decl == null)
                {
                    throw new TdsError(8145, sent[i].Name + " is not a parameter for procedure " + name + ".");
                }
                // A parameter sent without a value (the client's "use default" flag) takes the declared default, else NULL.
                object value = sent[i].UseDefault && decl[2] != null ? Literal(decl[2]) : sent[i].Value;
                args[decl[0]] = Coerce(value, decl[1]);
            }
            foreach (string[] decl in declared)
            {
                if (!args.ContainsKey(decl[0]))
                {
                    if (decl[2] == null)
                    {
                        throw new TdsError(201, "Procedure or function '" + name + "' expects parameter '" + decl[0] + "', which was not supplied.");
                    }
                    args[decl[0]] = Coerce(Literal(decl[2]), decl[1]);
                }
            }
            bool noCount = NoCount;
            try
            {
                RunStatements(body, args, results);
            }
            finally
            {
                NoCount = noCount;
            }
        }

        private void DefineProcedure(string name, string rest)
        {
            Match asWord = Regex.Match(Mask(rest), @"\bAS\b", Opt);
            if (!asWord.Success)
            {
                throw new TdsError(102, "Incorrect syntax near '" + name + "': AS expected.");
            }
            string paramText = rest.Substring(0, asWord.Index).Trim();
            if (paramText.StartsWith("(") && paramText.EndsWith(")"))
            {
                paramText = paramText.Substring(1, paramText.Length - 2);
            }
            ParseParameters(paramText);
            string body = StripTrivia(rest.Substring(asWord.Index + 2));
            Match end = OuterEnd.Match(Mask(body));
            if (OuterBegin.IsMatch(body) && end.Success)
            {
                body = body.Substring(5, end.Index - 5);
            }
            Dictionary<string, object> args = new Dictionary<string, object> { { "@Name", name }, { "@Params", paramText }, { "@Body", body } };
            // Redefining an existing name silently replaces the stored definition here, because of
            // INSERT OR REPLACE. SQL Server instead rejects a CREATE PROCEDURE whose name already
            // exists.
            Run("INSERT OR REPLACE INTO " + ProcTable + " (Name, Params, Body) VALUES (@Name, @Params, @Body)", args, null);
        }

        /// <summary>Each declared parameter as { @name, type, default literal or null }.</summary>
        private static List<string[]> ParseParameters(string text)
        {
            List<string[]> list = new List<string[]>();
            foreach (string piece in Split(text, ','))
            {
                if (piece.Trim().Length == 0)
                {
                    continue;
                }
                Match m = ParamDecl.Match(piece);
                if (!m.Success)
                {
                    throw new TdsError(102, "Incorrect syntax near '" + piece.Trim() + "'.");
                }
                list.Add(new[] { m.Groups[1].Value, m.Groups[2].Value.Trim().ToLowerInvariant(), m.Groups[3].Success ? m.Groups[3].Value.Trim() : null });
            }
            return list;
        }

        /// <summary>The value of a default: NULL, a quoted string or a number.</summary>
        private static object Literal(string text)
        {
            long integer;
            double real;
            if (text.Equals("NULL", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            Match quoted = Regex.Match(text, @"^N?'(.*)'$", Opt);
            if (quoted.Success)
            {
                return quoted.Groups[1].Value.Replace("''", "'");
            }
            if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out integer))
            {
                return integer;
            }
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out real))
            {
                return real;
            }
            return text;
        }

        /// <summary>The value SQLite stores for a parameter: Guid as lowercase text, datetime as text, bit and int as integer.</summary>
        private static object Coerce(object value, string type)
        {
            Guid guid;
            if (value == null || value is DBNull)
            {
                return DBNull.Value;
            }
            if (value is string && type.StartsWith("uniqueidentifier") && Guid.TryParse((string)value, out guid))
            {
                value = guid;
            }
            if (value is Guid)
            {
                return ((Guid)value).ToString("D");
            }
            if (value is DateTime)
            {
                return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            }
            if (value is bool)
            {
                return (bool)value ? 1L : 0L;
            }
            if (value is int || value is short || value is byte)
            {
                return Convert.ToInt64(value);
            }
            return value;
        }

        private void RunStatements(string sql, Dictionary<string, object> args, List<StatementResult> results)
        {
            args = args ?? new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (string piece in Split(sql, ';'))
            {
                string statement = StripTrivia(piece);
                if (statement.Length == 0)
                {
                    continue;
                }
                // Only a DECLARE with no '=' matches, and the variable starts as NULL. A DECLARE
                // with an initial value falls through to SQLite, which raises a syntax error,
                // whereas SQL Server accepts it.
                Match m = Declare.Match(statement);
                if (m.Success)
                {
                    args[m.Groups[1].Value] = DBNull.Value;
                    continue;
                }
                m = SetVariable.Match(statement);
                if (m.Success)
                {
                    args[m.Groups[1].Value] = Evaluate(m.Groups[2].Value, args);
                    continue;
                }
                m = SetOption.Match(statement);
                if (m.Success)
                {
                    // T-SQL session options; SQLite has no SET statement. Only NOCOUNT changes what is returned.
                    if (m.Groups[1].Value.Equals("NOCOUNT", StringComparison.OrdinalIgnoreCase))
                    {
                        NoCount = m.Groups[2].Value.Equals("ON", StringComparison.OrdinalIgnoreCase);
                    }
                    continue;
                }
                m = DropProc.Match(statement);
                if (m.Success)
                {
                    // Any IF condition before DROP PROCEDURE is skipped, so the drop always runs.
                    // Dropping a procedure that does not exist deletes no rows and raises no
                    // error, unlike SQL Server, which reports the missing procedure.
                    Run("DELETE FROM " + ProcTable + " WHERE Name = @Name", new Dictionary<string, object> { { "@Name", Unquote(m.Groups[1].Value) } }, null);
                    continue;
                }
                m = ExecuteSql.Match(statement);
                if (m.Success)
                {
                    // EXEC sp_executesql @text, N'@p type, ...', value, ...: the text runs with only those parameters bound.
                    List<string> parts = Split(m.Groups[1].Value, ',');
                    List<string[]> declared = parts.Count > 1 ? ParseParameters(Convert.ToString(Evaluate(parts[1], args))) : new List<string[]>();
                    if (parts.Count > 1 && parts.Count != declared.Count + 2)
                    {
                        throw new TdsError(8178, "sp_executesql expects one value for each declared parameter.");
                    }
                    Dictionary<string, object> inner = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    for (int i = 0; i < declared.Count; i++)
                    {
                        inner[declared[i][0]] = Coerce(Evaluate(parts[i + 2], args), declared[i][1]);
                    }
                    RunStatements(Convert.ToString(Evaluate(parts[0], args)), inner, results);
                    continue;
                }
                m = CreateIfMissing.Match(statement);
                if (m.Success)
                {
                    // The name given to OBJECT_ID is ignored; only the table being created is
                    // checked for existence. SQL Server evaluates the named object, which may
                    // differ from the table created.
                    statement = "CREATE TABLE IF NOT EXISTS" + statement.Substring(m.Length);
                }
                RunQualified(statement, args, results);
            }
        }

        /// <summary>The value of N'text', @variable, a number or QUOTENAME(...), or of such terms joined by + (NULL if one is NULL).</summary>
        private static object Evaluate(string expr, Dictionary<string, object> args)
        {
            List<string> terms = Split(expr, '+');
            string text = "";
            foreach (string piece in terms)
            {
                string term = piece.Trim();
                Match quoted = Regex.Match(term, @"^QUOTENAME\s*\((.*)\)$", Opt);
                object value;
                if (quoted.Success)
                {
                    value = Evaluate(quoted.Groups[1].Value, args);
                    value = value is DBNull ? value : "[" + Convert.ToString(value).Replace("]", "]]") + "]";
                }
                else if (!term.StartsWith("@"))
                {
                    value = Literal(term);
                }
                else if (!args.TryGetValue(term, out value))
                {
                    throw new TdsError(137, "Must declare the scalar variable \"" + term + "\".");
                }
                if (terms.Count == 1 || value == null || value is DBNull)
                {
                    return terms.Count == 1 ? value : DBNull.Value;
                }
                // Every term joined by + is concatenated as text. A batch doing SET @n = 1 + 2
                // gets "12" in this stub, where SQL Server adds the numbers and gives 3.
                text += Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            return text;
        }

        /// <summary>
        /// Runs a statement whose dbo.&lt;name&gt; and [this database].dbo.&lt;name&gt; are this file's tables and
        /// [db].dbo.&lt;name&gt; another database's, its file attached by that name for the statement.
        /// </summary>
        private void RunQualified(string sql, Dictionary<string, object> args, List<StatementResult> results)
        {
            List<string> attached = new List<string>();
            StringBuilder text = new StringBuilder();
            int at = 0;
            try
            {
                foreach (Match m in DboName.Matches(Mask(sql)))
                {
                    if (!Unquote(sql.Substring(m.Groups[2].Index, m.Groups[2].Length)).Equals("dbo", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    string db = m.Groups[1].Success ? sql.Substring(m.Groups[1].Index, m.Groups[1].Length).Trim('[', ']').Replace("]]", "]") : Name;
                    bool other = !db.Equals(Name, StringComparison.OrdinalIgnoreCase);
                    if (other && !attached.Contains(db))
                    {
                        // SQLite's ATTACH creates an empty file when <db>.sqlite is missing, so
                        // naming an unknown database yields empty tables or a missing-table error.
                        // SQL Server instead reports that the database does not exist.
                        Run("ATTACH DATABASE @File AS \"" + db + "\"", new Dictionary<string, object> { { "@File", PathOf(db) } }, null);
                        attached.Add(db);
                    }
                    text.Append(sql, at, m.Index - at).Append(other ? "\"" + db + "\"." : "main.");
                    at = m.Index + m.Length;
                }
                Run(text.Append(sql, at, sql.Length - at).ToString(), args, results);
            }
            finally
            {
                foreach (string db in attached)
                {
                    Run("DETACH DATABASE \"" + db + "\"", null, null);
                }
            }
        }

        /// <summary>Runs one SQLite statement and records its result set and/or row count.</summary>
        private void Run(string sql, Dictionary<string, object> args, List<StatementResult> results)
        {
            using (SqliteCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                if (args != null)
                {
                    foreach (KeyValuePair<string, object> arg in args)
                    {
                        command.Parameters.Add(new SqliteParameter(arg.Key, arg.Value ?? DBNull.Value));
                    }
                }
                try
                {
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        StatementResult result = new StatementResult();
                        if (reader.FieldCount > 0)
                        {
                            ResultSet rows = new ResultSet { Names = new string[reader.FieldCount], Types = new string[reader.FieldCount] };
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                rows.Names[i] = reader.GetName(i);
                                // These are SQLite declared types, or "" for computed columns, not
                                // SQL Server's type names.
                                rows.Types[i] = reader.GetDataTypeName(i) ?? "";
                            }
                            while (reader.Read())
                            {
                                object[] row = new object[reader.FieldCount];
                                for (int i = 0; i < row.Length; i++)
                                {
                                    row[i] = reader.GetValue(i);
                                }
                                rows.Rows.Add(row);
                            }
                            result.Rows = rows;
                            result.Command = 0xC1;
                            result.Count = rows.Rows.Count;
                            result.Counted = !NoCount;
                        }
                        else
                        {
                            // SQLite keeps the last DML count through DDL, so only DML statements report one.
                            Match verb = Regex.Match(sql, @"^(INSERT|REPLACE|UPDATE|DELETE)\b", Opt);
                            if (verb.Success)
                            {
                                string v = verb.Groups[1].Value.ToUpperInvariant();
                                result.Command = (ushort)(v == "UPDATE" ? 0xC5 : v == "DELETE" ? 0xC4 : 0xC3);
                                result.Count = reader.RecordsAffected;
                                result.Counted = !NoCount;
                            }
                        }
                        if (results != null && (result.Rows != null || result.Counted))
                        {
                            results.Add(result);
                        }
                    }
                }
                catch (SqliteException e)
                {
                    // Every SQLite failure is reported as error 50000 with SQLite's message. SQL
                    // Server gives distinct numbers, such as 208 for an unknown table or 2627 for
                    // a duplicate key, so client code testing SqlException.Number sees different
                    // values here.
                    throw new TdsError(50000, e.Message.Replace("\r\n", " ").Trim());
                }
                catch (FormatException e)
                {
                    throw new TdsError(241, "Conversion failed: " + e.Message);
                }
            }
        }

        /// <summary>The parts of a text split at a separator outside quotes, comments and parentheses.</summary>
        private static List<string> Split(string sql, char separator)
        {
            List<string> list = new List<string>();
            string mask = Mask(sql);
            int start = 0, depth = 0;
            for (int i = 0; i < mask.Length; i++)
            {
                depth += mask[i] == '(' ? 1 : mask[i] == ')' ? -1 : 0;
                if (mask[i] == separator && depth == 0)
                {
                    list.Add(sql.Substring(start, i - start));
                    start = i + 1;
                }
            }
            list.Add(sql.Substring(start));
            return list;
        }

        /// <summary>The text without leading whitespace and comments, and without trailing whitespace.</summary>
        private static string StripTrivia(string sql)
        {
            string mask = Mask(sql);
            int i = 0;
            while (i < mask.Length && char.IsWhiteSpace(mask[i]))
            {
                i++;
            }
            return sql.Substring(i).TrimEnd();
        }

        /// <summary>A copy of the text with comments blanked and quoted parts (strings, [names]) filled with '_'.</summary>
        private static string Mask(string sql)
        {
            char[] mask = sql.ToCharArray();
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                int end;
                char fill = '_';
                if (c == '\'' || c == '"' || c == '[' || c == '`')
                {
                    end = sql.IndexOf(c == '[' ? ']' : c, i + 1);
                }
                else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    end = sql.IndexOf('\n', i) - 1;
                    end = end < 0 ? sql.Length - 1 : end;
                    fill = ' ';
                }
                else if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
                {
                    end = sql.IndexOf("*/", i + 2);
                    end = end < 0 ? sql.Length - 1 : end + 1;
                    fill = ' ';
                }
                else
                {
                    continue;
                }
                end = end < 0 ? sql.Length - 1 : end;
                for (int j = i; j <= end; j++)
                {
                    mask[j] = fill;
                }
                i = end;
            }
            return new string(mask);
        }

        /// <summary>A procedure's name without brackets and schema: [dbo].[CDOC_X] is CDOC_X.</summary>
        private static string Unquote(string name)
        {
            string[] parts = name.Split('.');
            // The schema and any database prefix are dropped, so [a].[P] and [b].[P] name the same
            // stored procedure. SQL Server keeps procedures in different schemas apart.
            return parts[parts.Length - 1].Trim('[', ']', ' ');
        }
    }
}
