/*
 * Name and value pairs for template binding: a NamedParameter renders its own {name} token, and
 * NamedParameterCollection keeps them in insertion order, looked up by position or by name.
 */
using System.Collections;

namespace Shared.DataStructures
{
    public class NamedParameter
    {
        public string parameterName;
        public string parameterValue;

        public NamedParameter( string parameterName, string parameterValue)
        {
            this.parameterName = parameterName;
            this.parameterValue = parameterValue;
        }

        /// <summary>
        /// For the parameterName "city" this returns "{city}".
        /// </summary>
        public string getToken()
        {
            return "{" + parameterName + "}";
        }
    }

    public class NamedParameterCollection
    {
        public NamedParameterCollection()
        {
        }

        /// <summary>
        /// The field initializer has already created the list when this body runs; a null array
        /// makes AddRange throw ArgumentNullException.
        /// </summary>
        public NamedParameterCollection( NamedParameter[] namedParameters)
        {
            namedParameters_.AddRange( namedParameters);
        }

        protected ArrayList namedParameters_ = new ArrayList();

        public void add( string parameterName, string parameterValue)
        {
            namedParameters_.Add( new NamedParameter( parameterName, parameterValue));
        }

        public int count
        {
            get
            {
                return namedParameters_.Count;
            }
        }

        public NamedParameter this[int index]
        {
            get
            {
                return (NamedParameter)namedParameters_[ index];
            }
        }

        /// <summary>
        /// A linear scan with case-sensitive ordinal comparison; with duplicate names the first one
        /// added wins, and an unknown name gives null rather than an exception.
        /// </summary>
        public NamedParameter this[string parameterName]
        {
            get
            {
                for ( int i = 0 ; i < namedParameters_.Count ; ++ i)
                {
                    NamedParameter namedParameter = (NamedParameter)namedParameters_[i];
                    if ( namedParameter.parameterName == parameterName )
                    {
                        return namedParameter;
                    }
                }

                return null;
            }
        }
    }
}
