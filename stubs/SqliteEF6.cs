// Stand-in for an Entity Framework 6 provider for SQLite (none that runs here is served): runs EF's
// command trees on Mono.Data.Sqlite, with SQL for just the expressions that this site's queries,
// inserts and updates make.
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
            // The manifest it returns declares only two store types, int and text, whereas the
            // public SQLite EF6 provider maps many more column types.
            return new SqliteProviderManifest();
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            var writer = new SqlWriter { command = DbProviderFactories.GetFactory("Mono.Data.Sqlite").CreateCommand() };
            foreach (var parameter in commandTree.Parameters)
                writer.Parameter(parameter.Key, null);
            writer.command.CommandText = writer.Write(commandTree);
            return CreateCommandDefinition(writer.command);
        }
    }

    public class SqliteProviderManifest : DbXmlEnabledProviderManifest
    {
        public SqliteProviderManifest() : base(XmlReader.Create(new StringReader(@"
<ProviderManifest Namespace=""SQLite"" xmlns=""http://schemas.microsoft.com/ado/2006/04/edm/providermanifest""><Types>
<Type Name=""int"" PrimitiveTypeKind=""Int32"" /><Type Name=""text"" PrimitiveTypeKind=""String""><FacetDescriptions>
<MaxLength Constant=""true"" DefaultValue=""2147483647"" /><Unicode Constant=""true"" DefaultValue=""true"" />
<FixedLength Constant=""true"" DefaultValue=""false"" /></FacetDescriptions></Type></Types></ProviderManifest>")))
        {
        }

        protected override XmlReader GetDbInformation(string informationType)
        {
            // Gives null for every information type, whereas a full provider returns its store
            // schema definition and mapping here.
            return null;
        }

        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            return TypeUsage.CreateDefaultTypeUsage(PrimitiveType.GetEdmPrimitiveType(((PrimitiveType)storeType.EdmType).PrimitiveTypeKind));
        }

        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            // Throws for every type, unlike a full provider, which maps each EDM type to a store
            // type.
            throw new NotSupportedException();
        }
    }

    // Writes each relational expression as a nested SELECT, and each constant as a parameter.
    public class SqlWriter
    {
        public DbCommand command;
        private bool bare_columns;

        public string Parameter(string name, object value)
        {
            var parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value;
            command.Parameters.Add(parameter);
            return "@" + name;
        }

        public string Write(DbCommandTree tree)
        {
            if (tree is DbQueryCommandTree)
                return Sql(((DbQueryCommandTree)tree).Query);
            bare_columns = true;
            var modification = (DbModificationCommandTree)tree;
            var target = Sql(modification.Target.Expression);
            var insert = tree as DbInsertCommandTree;
            if (insert != null)
            {
                var clauses = insert.SetClauses.Cast<DbSetClause>().ToList();
                return "INSERT INTO " + target + " (" + string.Join(", ", clauses.Select(c => Sql(c.Property))) + ") VALUES ("
                    + string.Join(", ", clauses.Select(c => Sql(c.Value))) + ") RETURNING " + Columns((DbNewInstanceExpression)insert.Returning);
            }
            var update = (DbUpdateCommandTree)tree;
            return "UPDATE " + target + " SET " + string.Join(", ", update.SetClauses.Cast<DbSetClause>().Select(c => Sql(c.Property) + " = " + Sql(c.Value)))
                + " WHERE " + Sql(update.Predicate);
        }

        private string Columns(DbNewInstanceExpression row)
        {
            var names = ((RowType)row.ResultType.EdmType).Properties;
            return string.Join(", ", row.Arguments.Select((argument, i) => Sql(argument) + " AS \"" + names[i].Name + "\""));
        }

        private string From(DbExpressionBinding input)
        {
            var source = Sql(input.Expression);
            return (input.Expression is DbScanExpression ? source : "(" + source + ")") + " AS \"" + input.VariableName + "\"";
        }

        private string Sql(DbExpression e)
        {
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Scan:
                    return "\"" + ((DbScanExpression)e).Target.Name + "\"";
                case DbExpressionKind.Filter:
                    var filter = (DbFilterExpression)e;
                    return "SELECT * FROM " + From(filter.Input) + " WHERE " + Sql(filter.Predicate);
                case DbExpressionKind.Project:
                    var project = (DbProjectExpression)e;
                    return "SELECT " + Columns((DbNewInstanceExpression)project.Projection) + " FROM " + From(project.Input);
                case DbExpressionKind.Limit:
                    return "SELECT * FROM (" + Sql(((DbLimitExpression)e).Argument) + ") LIMIT " + Sql(((DbLimitExpression)e).Limit);
                case DbExpressionKind.Property:
                    var property = (DbPropertyExpression)e;
                    return (bare_columns ? "" : Sql(property.Instance) + ".") + "\"" + property.Property.Name + "\"";
                case DbExpressionKind.VariableReference:
                    return "\"" + ((DbVariableReferenceExpression)e).VariableName + "\"";
                case DbExpressionKind.ParameterReference:
                    return "@" + ((DbParameterReferenceExpression)e).ParameterName;
                case DbExpressionKind.Constant:
                    return Parameter("constant" + command.Parameters.Count, ((DbConstantExpression)e).Value);
                case DbExpressionKind.Null:
                    return "NULL";
                case DbExpressionKind.IsNull:
                    return "(" + Sql(((DbIsNullExpression)e).Argument) + " IS NULL)";
                case DbExpressionKind.Equals:
                case DbExpressionKind.And:
                case DbExpressionKind.Or:
                    var op = e.ExpressionKind == DbExpressionKind.Equals ? " = " : " " + e.ExpressionKind.ToString().ToUpper() + " ";
                    return "(" + Sql(((DbBinaryExpression)e).Left) + op + Sql(((DbBinaryExpression)e).Right) + ")";
                case DbExpressionKind.Function:
                    var function = (DbFunctionExpression)e;
                    if (function.Function.Name == "IndexOf")
                        return "instr(" + Sql(function.Arguments[1]) + ", " + Sql(function.Arguments[0]) + ")";
                    break;
            }
            // Any expression kind or function not handled above throws NotSupportedException,
            // where a full provider translates the whole canonical expression set, such as joins,
            // sorting, comparisons and other functions.
            throw new NotSupportedException(e.ExpressionKind.ToString());
        }
    }
}
