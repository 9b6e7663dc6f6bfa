// Stand-in for an Entity Framework 6 provider for SQLite (none that runs here is served): it runs
// EF's command trees on Mono's Mono.Data.Sqlite, writing SQL for just the kinds of expression that
// this site's queries, inserts and updates make.
using System;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.IO;
using System.Linq;
using System.Xml;

namespace Mono.Data.Sqlite.EF6
{
    public class SqliteProviderServices : DbProviderServices
    {
        public static readonly SqliteProviderServices Instance = new SqliteProviderServices();

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            return "SQLite";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return new SqliteProviderManifest();
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            var command = DbProviderFactories.GetFactory("Mono.Data.Sqlite").CreateCommand();
            foreach (var name in commandTree.Parameters.Select(p => p.Key))
            {
                var parameter = command.CreateParameter();
                parameter.ParameterName = name;
                command.Parameters.Add(parameter);
            }
            command.CommandText = new SqlWriter(command).Write(commandTree);
            return CreateCommandDefinition(command);
        }
    }

    public class SqliteProviderManifest : DbXmlEnabledProviderManifest
    {
        private const string Types = @"<ProviderManifest Namespace=""SQLite"" xmlns=""http://schemas.microsoft.com/ado/2006/04/edm/providermanifest""><Types>
<Type Name=""int"" PrimitiveTypeKind=""Int32"" />
<Type Name=""text"" PrimitiveTypeKind=""String""><FacetDescriptions><MaxLength Constant=""true"" DefaultValue=""2147483647"" />
<Unicode Constant=""true"" DefaultValue=""true"" /><FixedLength Constant=""true"" DefaultValue=""false"" /></FacetDescriptions></Type>
</Types></ProviderManifest>";

        public SqliteProviderManifest() : base(XmlReader.Create(new StringReader(Types)))
        {
        }

        protected override XmlReader GetDbInformation(string informationType)
        {
            return null;
        }

        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            var kind = ((PrimitiveType)storeType.EdmType).PrimitiveTypeKind;
            return TypeUsage.CreateDefaultTypeUsage(PrimitiveType.GetEdmPrimitiveType(kind));
        }

        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            var kind = ((PrimitiveType)edmType.EdmType).PrimitiveTypeKind;
            return TypeUsage.CreateDefaultTypeUsage(GetStoreTypes().First(t => t.PrimitiveTypeKind == kind));
        }
    }

    // Writes a tree as SQL, each relational expression as a nested SELECT; constants become parameters.
    public class SqlWriter
    {
        private readonly DbCommand command;
        private bool bare_columns;

        public SqlWriter(DbCommand command)
        {
            this.command = command;
        }

        public string Write(DbCommandTree tree)
        {
            var query = tree as DbQueryCommandTree;
            if (query != null)
                return Sql(query.Query);
            bare_columns = true;
            var insert = tree as DbInsertCommandTree;
            if (insert != null)
            {
                var clauses = insert.SetClauses.Cast<DbSetClause>().ToList();
                return "INSERT INTO " + Sql(insert.Target.Expression) + " (" + string.Join(", ", clauses.Select(c => Sql(c.Property)))
                    + ") VALUES (" + string.Join(", ", clauses.Select(c => Sql(c.Value))) + ")" + Returning(insert.Returning);
            }
            var update = (DbUpdateCommandTree)tree;
            return "UPDATE " + Sql(update.Target.Expression) + " SET " + string.Join(", ", update.SetClauses.Cast<DbSetClause>().Select(c => Sql(c.Property) + " = " + Sql(c.Value)))
                + " WHERE " + Sql(update.Predicate) + Returning(update.Returning);
        }

        private string Returning(DbExpression returning)
        {
            return returning == null ? "" : " RETURNING " + Columns((DbNewInstanceExpression)returning);
        }

        private string Columns(DbNewInstanceExpression row)
        {
            var names = ((RowType)row.ResultType.EdmType).Properties.Select(p => Quote(p.Name)).ToList();
            return string.Join(", ", row.Arguments.Select((argument, i) => Sql(argument) + " AS " + names[i]));
        }

        private string From(DbExpressionBinding input)
        {
            var source = Sql(input.Expression);
            return (input.Expression is DbScanExpression ? source : "(" + source + ")") + " AS " + Quote(input.VariableName);
        }

        private static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        private string Sql(DbExpression e)
        {
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Scan:
                    var set = ((DbScanExpression)e).Target;
                    return Quote(set.Table ?? set.Name);
                case DbExpressionKind.Filter:
                    var filter = (DbFilterExpression)e;
                    return "SELECT * FROM " + From(filter.Input) + " WHERE " + Sql(filter.Predicate);
                case DbExpressionKind.Project:
                    var project = (DbProjectExpression)e;
                    return "SELECT " + Columns((DbNewInstanceExpression)project.Projection) + " FROM " + From(project.Input);
                case DbExpressionKind.Limit:
                    var limit = (DbLimitExpression)e;
                    return "SELECT * FROM (" + Sql(limit.Argument) + ") LIMIT " + Sql(limit.Limit);
                case DbExpressionKind.Property:
                    var property = (DbPropertyExpression)e;
                    return (bare_columns ? "" : Sql(property.Instance) + ".") + Quote(property.Property.Name);
                case DbExpressionKind.VariableReference:
                    return Quote(((DbVariableReferenceExpression)e).VariableName);
                case DbExpressionKind.ParameterReference:
                    return "@" + ((DbParameterReferenceExpression)e).ParameterName;
                case DbExpressionKind.Constant:
                    var constant = command.CreateParameter();
                    constant.ParameterName = "constant" + command.Parameters.Count;
                    constant.Value = ((DbConstantExpression)e).Value;
                    command.Parameters.Add(constant);
                    return "@" + constant.ParameterName;
                case DbExpressionKind.Null:
                    return "NULL";
                case DbExpressionKind.IsNull:
                    return "(" + Sql(((DbIsNullExpression)e).Argument) + " IS NULL)";
                case DbExpressionKind.Equals:
                case DbExpressionKind.And:
                case DbExpressionKind.Or:
                    var binary = (DbBinaryExpression)e;
                    var op = e.ExpressionKind == DbExpressionKind.Equals ? "=" : e.ExpressionKind.ToString().ToUpper();
                    return "(" + Sql(binary.Left) + " " + op + " " + Sql(binary.Right) + ")";
                case DbExpressionKind.Function:
                    var function = (DbFunctionExpression)e;
                    if (function.Function.Name == "IndexOf")
                        return "instr(" + Sql(function.Arguments[1]) + ", " + Sql(function.Arguments[0]) + ")";
                    break;
            }
            throw new NotSupportedException(e.ExpressionKind.ToString());
        }
    }
}
