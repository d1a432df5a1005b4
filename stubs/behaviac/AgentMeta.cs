// Stand-in for the behaviac runtime's registration side, which generated loaders
// (BehaviorLoader subclasses) fill: AgentMeta (an agent class's methods and properties by id),
// the method wrappers (IMethod, CAgentMethodVoidBase, CAgentMethodBase<T>, CAgentMethodVoid<P>,
// CAgentStaticMethodVoid<P>), properties (CMemberProperty<T>), parameter values (IInstanceMember,
// CInstanceMember<T>) and comparers (ICompareValue<T>, ComparerRegister).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace behaviac
{
    public abstract class BehaviorLoader
    {
        public abstract bool Load();

        public abstract bool UnLoad();
    }

    public interface IMethod
    {
        IMethod Clone();

        void Load(string instance, string[] paramStrs);

        void Run(Agent self);
    }

    public interface IProperty
    {
        string Name { get; }

        object GetValueObject(Agent self);
    }

    public interface IInstanceMember
    {
        object GetValueObject(Agent self);
    }

    /// <summary>A parameter value: a constant, or a property of the agent read by name.</summary>
    public class CInstanceMember<T> : IInstanceMember
    {
        readonly string m_Property;
        T m_Value;

        public CInstanceMember(T value)
        {
            m_Value = value;
        }

        public CInstanceMember(string property)
        {
            m_Property = property;
        }

        public T GetValue(Agent self)
        {
            if (m_Property == null)
            {
                return m_Value;
            }
            return (T)AgentMeta.FindProperty(m_Property).GetValueObject(self);
        }

        public void SetValue(Agent self, T value)
        {
            CMemberProperty<T> prop = m_Property == null ? null : AgentMeta.FindProperty(m_Property) as CMemberProperty<T>;
            if (prop != null)
            {
                prop.SetValue(self, value);
            }
            else
            {
                m_Value = value;
            }
        }

        public object GetValueObject(Agent self)
        {
            return GetValue(self);
        }
    }

    public class CMemberProperty<T> : IProperty
    {
        readonly Action<Agent, T> m_Setter;
        readonly Func<Agent, T> m_Getter;

        public CMemberProperty(string name, Action<Agent, T> setter, Func<Agent, T> getter)
        {
            Name = name;
            m_Setter = setter;
            m_Getter = getter;
        }

        public string Name { get; private set; }

        public void SetValue(Agent self, T value)
        {
            m_Setter(self, value);
        }

        public object GetValueObject(Agent self)
        {
            return m_Getter(self);
        }
    }

    public class CValue<T>
    {
        public T value;
    }

    public abstract class CAgentMethodVoidBase : IMethod
    {
        protected string _instance = "Self";

        protected CAgentMethodVoidBase()
        {
        }

        protected CAgentMethodVoidBase(CAgentMethodVoidBase rhs)
        {
            _instance = rhs._instance;
        }

        public abstract IMethod Clone();

        public virtual void Load(string instance, string[] paramStrs)
        {
            _instance = instance;
        }

        public abstract void Run(Agent self);
    }

    public abstract class CAgentMethodBase<T> : IMethod
    {
        protected string _instance = "Self";
        protected CValue<T> _returnValue = new CValue<T>();

        protected CAgentMethodBase()
        {
        }

        protected CAgentMethodBase(CAgentMethodBase<T> rhs)
        {
            _instance = rhs._instance;
        }

        public abstract IMethod Clone();

        public virtual void Load(string instance, string[] paramStrs)
        {
            _instance = instance;
        }

        public abstract void Run(Agent self);
    }

    /// <summary>A void method of the agent taking one parameter.</summary>
    public class CAgentMethodVoid<P> : CAgentMethodVoidBase
    {
        readonly Action<Agent, P> m_Method;
        IInstanceMember m_Param;

        public CAgentMethodVoid(Action<Agent, P> method)
        {
            m_Method = method;
        }

        CAgentMethodVoid(CAgentMethodVoid<P> rhs) : base(rhs)
        {
            m_Method = rhs.m_Method;
        }

        public override IMethod Clone()
        {
            return new CAgentMethodVoid<P>(this);
        }

        public override void Load(string instance, string[] paramStrs)
        {
            base.Load(instance, paramStrs);
            m_Param = AgentMeta.ParseProperty<P>(paramStrs[0]);
        }

        public override void Run(Agent self)
        {
            m_Method(Utils.GetParentAgent(self, _instance), (P)m_Param.GetValueObject(self));
        }
    }

    /// <summary>A static void method taking one parameter.</summary>
    public class CAgentStaticMethodVoid<P> : CAgentMethodVoidBase
    {
        readonly Action<P> m_Method;
        IInstanceMember m_Param;

        public CAgentStaticMethodVoid(Action<P> method)
        {
            m_Method = method;
        }

        CAgentStaticMethodVoid(CAgentStaticMethodVoid<P> rhs) : base(rhs)
        {
            m_Method = rhs.m_Method;
        }

        public override IMethod Clone()
        {
            return new CAgentStaticMethodVoid<P>(this);
        }

        public override void Load(string instance, string[] paramStrs)
        {
            base.Load(instance, paramStrs);
            m_Param = AgentMeta.ParseProperty<P>(paramStrs[0]);
        }

        public override void Run(Agent self)
        {
            m_Method((P)m_Param.GetValueObject(self));
        }
    }

    public class AgentMeta
    {
        public static uint TotalSignature;
        public static Dictionary<uint, AgentMeta> _AgentMetas_ = new Dictionary<uint, AgentMeta>();
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        readonly Dictionary<uint, IMethod> m_Methods = new Dictionary<uint, IMethod>();
        readonly Dictionary<uint, IProperty> m_Properties = new Dictionary<uint, IProperty>();

        /// <summary>
        /// The signature is dropped and not kept, where behaviac's AgentMeta stores it and returns
        /// it from its Signature property.
        /// </summary>
        public AgentMeta(uint signature)
        {
        }

        public void RegisterMethod(uint methodId, IMethod method)
        {
            m_Methods[methodId] = method;
        }

        public void RegisterMemberProperty(uint propId, IProperty property)
        {
            m_Properties[propId] = property;
        }

        public static void Register<T>(string typeName)
        {
            s_Types[typeName] = typeof(T);
        }

        public static void UnRegister<T>(string typeName)
        {
            s_Types.Remove(typeName);
        }

        /// <summary>A registered property by name, in any agent class's meta.</summary>
        public static IProperty FindProperty(string name)
        {
            foreach (AgentMeta meta in _AgentMetas_.Values)
            {
                foreach (IProperty prop in meta.m_Properties.Values)
                {
                    if (prop.Name == name)
                    {
                        return prop;
                    }
                }
            }
            throw new KeyNotFoundException("behaviac property " + name);
        }

        /// <summary>
        /// Reads a parameter as exported: "const TYPE VALUE" for a constant, otherwise
        /// "[static ]TYPE Self.CLASS::NAME" for the agent's property NAME.
        /// </summary>
        public static IInstanceMember ParseProperty<T>(string value)
        {
            if (value.StartsWith("const ", StringComparison.Ordinal))
            {
                string[] parts = value.Split(new[] { ' ' }, 3);
                string text = parts.Length > 2 ? parts[2].Trim('"') : string.Empty;
                object v;
                if (typeof(T).IsEnum)
                {
                    v = Enum.Parse(typeof(T), text);
                }
                else if (typeof(T) == typeof(object) || typeof(T) == typeof(string))
                {
                    v = text;
                }
                else
                {
                    v = Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
                }
                return new CInstanceMember<T>((T)v);
            }
            int sep = value.LastIndexOf("::", StringComparison.Ordinal);
            return new CInstanceMember<T>(sep >= 0 ? value.Substring(sep + 2) : value);
        }
    }

    /// <summary>Compares two values of one type, as the tree's conditions do.</summary>
    public abstract class ICompareValue<T>
    {
        public abstract bool Equal(T lhs, T rhs);

        public abstract bool NotEqual(T lhs, T rhs);

        public abstract bool Greater(T lhs, T rhs);

        public abstract bool GreaterEqual(T lhs, T rhs);

        public abstract bool Less(T lhs, T rhs);

        public abstract bool LessEqual(T lhs, T rhs);
    }

    public static class ComparerRegister
    {
        static readonly Dictionary<Type, object> s_Comparers = new Dictionary<Type, object>();

        public static void RegisterType<T, TCompare>() where TCompare : ICompareValue<T>, new()
        {
            s_Comparers[typeof(T)] = new TCompare();
        }
    }
}
