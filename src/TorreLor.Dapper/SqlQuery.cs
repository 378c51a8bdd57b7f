/*
 * Builds the WHERE text for a query on T's table. Each AndWhere call turns a property selector
 * into one condition of the form "column" = @parameter and stores the value in Param under that
 * parameter name. Where joins the conditions with and. Calls can be chained, since AndWhere
 * returns the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace TorreLor.Dapper.SQL
{
    public enum OperationMethod
    {
        Equal,
        Equality
    }

    /// <summary>
    /// A WHERE clause on the table of T, its values kept as parameters.
    /// </summary>
    public class SqlQuery<T>
    {
        private readonly List<string> conditions = new List<string>();
        internal readonly Dictionary<string, object> Param = new Dictionary<string, object>();

        public static SqlQuery<T> Builder(DbBase db)
        {
            return new SqlQuery<T>();
        }

        public SqlQuery<T> AndWhere(Expression<Func<T, object>> field, OperationMethod method, object value)
        {
            // A value-type property is boxed to object inside the lambda, so its member access
            // arrives wrapped in a Convert node and is unwrapped here. A selector that is not a
            // plain member access fails the cast two lines below.
            Expression body = field.Body is UnaryExpression ? ((UnaryExpression)field.Body).Operand : field.Body;
            // Names follow the count of conditions so far: calls on pi_id then proj_id give "
            // where "pi_id" = @w0 and "proj_id" = @w1".
            string p = "w" + conditions.Count;
            // Equal and Equality both compare with =.
            conditions.Add("\"" + ((MemberExpression)body).Member.Name + "\" = @" + p);
            Param[p] = value;
            return this;
        }

        internal string Where
        {
            // Empty when nothing was added, so it can be appended to a query unchanged; otherwise
            // it starts with a space.
            get { return conditions.Count == 0 ? "" : " where " + string.Join(" and ", conditions); }
        }
    }
}
