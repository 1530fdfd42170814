// Stand-in for Xamarin.Forms.Xaml: loads a XAML file at run time onto its root object (types, properties, markup, resources, styles, templates).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    internal sealed class XamlLoader
    {
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2009/xaml";
        /// <summary>
        /// x:Arguments and x:FactoryMethod are not in this list, so Build rejects them as unknown
        /// attributes in this stub, unlike Xamarin.Forms, which uses them to build the object
        /// through a constructor with parameters or a factory method.
        /// </summary>
        static readonly string[] IgnoredX = { "Class", "DataType", "FieldModifier", "ClassModifier", "Key", "Name", "TypeArguments" };
        const BindingFlags StaticFlags = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;

        readonly string _source;

        XamlLoader(object root)
        {
            Root = root;
            _source = root.GetType().FullName;
        }

        internal object Root { get; }

        // the objects being built, innermost first: their resources answer {StaticResource} and implicit styles
        internal sealed class Scope
        {
            internal Scope(object obj, Scope parent) { Obj = obj; Parent = parent; }
            internal object Obj { get; }
            internal Scope Parent { get; }
        }

        sealed class Member
        {
            public string Name;
            public BindableProperty Property;
            public PropertyInfo Clr;
            public Type Type;            // what the member holds
            public Type ConvertType;     // what a string becomes (a Setter's Value: its property's type)
            public bool KeepsBindings;   // a Setter's Value holds a binding instead of being bound
        }

        internal static void Load(object root, string xaml)
        {
            TypeResolver.EnsureLoaded(root.GetType().Assembly);
            var doc = XDocument.Parse(xaml, LoadOptions.SetLineInfo);
            var names = new NameScope(null);
            if (root is Element element) element.NameScope = names;
            new XamlLoader(root).Build(doc.Root, null, names, root);
        }

        internal XamlParseException Error(XObject node, string message, Exception inner = null)
        {
            var position = node is IXmlLineInfo li && li.HasLineInfo() ? $"Position {li.LineNumber}:{li.LinePosition} in " : "In ";
            return new XamlParseException($"{position}{_source}: {message}", inner);
        }

        object Build(XElement node, Scope parent, NameScope names, object instance = null)
        {
            foreach (var attr in node.Attributes().Where(a => a.Name.Namespace == X && !IgnoredX.Contains(a.Name.LocalName)))
                throw Error(attr, $"Unknown attribute x:{attr.Name.LocalName}");
            var type = instance?.GetType() ?? ResolveElementType(node);
            if (instance == null && typeof(DataTemplate).IsAssignableFrom(type)) return BuildTemplate(node, parent, names);
            var children = node.Elements().ToList();
            var text = string.Concat(node.Nodes().OfType<XText>().Select(t => t.Value)).Trim();
            var contentName = type.GetCustomAttribute<ContentPropertyAttribute>()?.Name;
            if (instance == null && children.Count == 0 && contentName == null && (text.Length > 0 || type.IsPrimitive || type == typeof(string)))
                return ConvertString(text, type, node, null);

            instance ??= Create(type, node);
            var scope = new Scope(instance, parent);
            var name = (string)node.Attribute(X + "Name");
            if (name != null) names.Register(name, instance);
            var attributes = node.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name.Namespace != X)
                .OrderBy(a => a.Name.LocalName == "TargetType" ? 0 : a.Name.LocalName == "Property" ? 1 : 2);
            foreach (var attr in attributes)
            {
                var ns = attr.Name.Namespace == XNamespace.None ? node.GetDefaultNamespace() : attr.Name.Namespace;
                var member = ResolveMember(type, instance, attr.Name.LocalName, ns, attr);
                Assign(instance, member, Evaluate(attr.Value, instance, member, attr, scope, names), attr);
            }

            var content = new List<XElement>();
            foreach (var child in children)
            {
                if (child.Name.LocalName.Contains('.')) SetPropertyElement(instance, child, scope, names);
                else content.Add(child);
            }
            if (instance is ResourceDictionary dictionary)
            {
                foreach (var child in content) AddResource(dictionary, child, Build(child, scope, names));
            }
            else if (content.Count > 0 || text.Length > 0)
            {
                if (contentName == null) throw Error(node, $"{type.Name} has no content property");
                AssignContent(instance, ResolveMember(type, instance, contentName, node.Name.Namespace, node), content, text, node, scope, names);
            }

            if (instance is VisualElement visual && visual.Style == null) ApplyImplicitStyle(visual, scope);
            if (instance is IMarkupExtension extension)
                return extension.ProvideValue(new XamlServiceProvider(this, node, scope, names, instance, null));
            return instance;
        }

        object Create(Type type, XElement node)
        {
            if (type.IsValueType) return Activator.CreateInstance(type);
            // Only a parameterless constructor is used here, so a type without one always fails,
            // unlike Xamarin.Forms, which can also build it from x:Arguments or x:FactoryMethod.
            if (type.GetConstructor(Type.EmptyTypes) == null) throw Error(node, $"{type.Name} has no default constructor");
            try
            {
                return Activator.CreateInstance(type);
            }
            catch (TargetInvocationException ex)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        // built each time the template is used, with the lookups of the place where it is written
        object BuildTemplate(XElement node, Scope scope, NameScope names)
        {
            var content = node.Elements().ToList();
            if (content.Count != 1) throw Error(node, "A DataTemplate holds exactly one element");
            CheckNames(content[0]);
            return new DataTemplate(() =>
            {
                var templateNames = new NameScope(names);
                var result = Build(content[0], scope, templateNames);
                if (result is Element element) element.NameScope = templateNames;
                return result;
            });
        }

        // the element and attribute names of a template are checked when the XAML loads, as Xamarin.Forms does
        void CheckNames(XElement node)
        {
            var type = ResolveElementType(node);
            foreach (var attr in node.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name.Namespace != X))
                ResolveMember(type, null, attr.Name.LocalName, attr.Name.Namespace == XNamespace.None ? node.GetDefaultNamespace() : attr.Name.Namespace, attr);
            foreach (var child in node.Elements())
            {
                if (!child.Name.LocalName.Contains('.')) CheckNames(child);
                else
                {
                    ResolveMember(type, null, child.Name.LocalName, child.Name.Namespace, child);
                    foreach (var value in child.Elements()) CheckNames(value);
                }
            }
        }

        void AddResource(ResourceDictionary dictionary, XElement node, object value)
        {
            var key = (string)node.Attribute(X + "Key");
            if (key != null) dictionary.Add(key, value);
            else if (value is Style style) dictionary.Add(style);
            else if (value is ResourceDictionary merged) dictionary.MergedDictionaries.Add(merged);
            else throw Error(node, "Resources in ResourceDictionary require a x:Key attribute");
        }

        // Implicit styles: a Style without x:Key for this exact type (or a base type with ApplyToDerivedTypes).
        void ApplyImplicitStyle(VisualElement element, Scope scope)
        {
            for (var t = element.GetType(); t != null && t != typeof(Element); t = t.BaseType)
                if (TryFindResource(scope, t.FullName, out var found) && found is Style style && (t == element.GetType() || style.ApplyToDerivedTypes))
                {
                    style.Apply(element);
                    return;
                }
        }

        internal bool TryFindResource(Scope scope, string key, out object value)
        {
            for (var s = scope; s != null; s = s.Parent)
            {
                var resources = s.Obj is ResourceDictionary d ? d : s.Obj is VisualElement v ? v.ResourcesOrNull : (s.Obj as Application)?.ResourcesOrNull;
                if (resources != null && resources.TryGetValue(key, out value)) return true;
            }
            value = null;
            return Application.Current?.ResourcesOrNull?.TryGetValue(key, out value) == true;
        }

        void SetPropertyElement(object instance, XElement node, Scope scope, NameScope names)
        {
            var member = ResolveMember(instance.GetType(), instance, node.Name.LocalName, node.Name.Namespace, node);
            AssignContent(instance, member, node.Elements().ToList(), node.Value.Trim(), node, scope, names);
        }

        // an element's content: its text converted to the member's type, or its child elements
        void AssignContent(object instance, Member member, List<XElement> elements, string text, XElement node, Scope scope, NameScope names)
        {
            if (elements.Count == 0) Assign(instance, member, ConvertString(text, member.ConvertType, node, member), node);
            else AssignChildren(instance, member, elements.Select(e => (e, Build(e, scope, names))).ToList(), node);
        }

        // one child that fits is assigned; otherwise the children are added to the collection the member holds
        void AssignChildren(object instance, Member member, List<(XElement Node, object Value)> items, XElement node)
        {
            var current = member.Clr?.CanRead == true ? member.Clr.GetValue(instance)
                : member.Property != null ? ((BindableObject)instance).GetValue(member.Property) : null;
            var isCollection = current is IList || current is ResourceDictionary;
            if (items.Count == 1 && (!isCollection || member.Type.IsInstanceOfType(items[0].Value)))
                Assign(instance, member, items[0].Value, items[0].Node);
            else if (current is ResourceDictionary dictionary)
                foreach (var (n, v) in items) AddResource(dictionary, n, v);
            else if (current is IList list)
                foreach (var (n, v) in items)
                {
                    try { list.Add(v); }
                    catch (ArgumentException ex) { throw Error(n, $"{member.Name} does not take a {v?.GetType().Name}", ex); }
                }
            else throw Error(node, $"{member.Name} takes a single element");
        }

        void Assign(object instance, Member member, object value, XObject node)
        {
            if (value is BindingBase binding && !member.KeepsBindings && !typeof(BindingBase).IsAssignableFrom(member.Type))
            {
                if (member.Property == null || !(instance is BindableObject bindable))
                    throw Error(node, $"Cannot bind {member.Name}: it is not a bindable property");
                bindable.SetBinding(member.Property, binding);
                return;
            }
            if (!ValueConverter.TryConvert(value, member.Type, out var converted))
                throw Error(node, $"Cannot assign a {value?.GetType().Name ?? "null"} to {member.Name} ({member.Type.Name})");
            if (member.Property != null && instance is BindableObject target)
                target.SetValue(member.Property, converted);
            else if (member.Clr?.SetMethod?.IsPublic == true)
                member.Clr.SetValue(instance, converted);
            else
                throw Error(node, $"{member.Name} is read-only");
        }

        // "Name", "Owner.Name" (an attached property, or a property element of the instance's own type)
        Member ResolveMember(Type type, object instance, string local, XNamespace ns, XObject node)
        {
            var name = local;
            var dot = local.IndexOf('.');
            if (dot > 0)
            {
                var owner = ResolveType(ns.NamespaceName, local.Substring(0, dot), null, node);
                name = local.Substring(dot + 1);
                if (!owner.IsAssignableFrom(type))
                {
                    var attached = BindablePropertyOf(owner, name)
                        ?? throw Error(node, $"No attached property {name} found on {owner.Name}");
                    return new Member { Name = local, Property = attached, Type = attached.ReturnType, ConvertType = attached.ReturnType };
                }
            }
            var property = BindablePropertyOf(type, name);
            var clr = BindingExpression.FindProperty(type, name);
            // Only bindable and CLR properties are looked up, so an event attribute such as
            // Clicked naming a handler ends in this error in this stub, unlike Xamarin.Forms,
            // which connects the event to the method of that name on the root object.
            if (property == null && clr == null)
                throw Error(node, $"No property, bindable property, or event found for '{name}' on {type.Name}");
            var member = new Member { Name = name, Property = property, Clr = clr, Type = property?.ReturnType ?? clr.PropertyType };
            member.ConvertType = member.Type;
            if (name == "Value" && instance != null && (instance is Setter || instance is Trigger))
            {
                member.ConvertType = ((instance as Setter)?.Property ?? (instance as Trigger)?.Property)?.ReturnType
                    ?? throw Error(node, "Property must be set before Value");
                member.KeepsBindings = true;
            }
            return member;
        }

        static BindableProperty BindablePropertyOf(Type type, string name) => type.GetField(name + "Property", StaticFlags)?.GetValue(null) as BindableProperty;

        // an attribute's text: {markup}, or a string converted to the member's type
        object Evaluate(string raw, object instance, Member member, XAttribute attr, Scope scope, NameScope names)
        {
            if (raw.StartsWith("{}")) return raw.Substring(2);
            var node = attr.Parent;
            if (raw.StartsWith("{"))
            {
                var pos = 0;
                var value = ParseMarkup(raw, ref pos, node, scope, names, instance, (object)member.Property ?? member.Clr);
                if (raw.Substring(pos).Trim().Length > 0) throw Error(attr, $"Unexpected text after markup extension: {raw}");
                return value;
            }
            if (member.Type == typeof(BindableProperty)) return ResolveBindableProperty(raw, scope, attr);
            return ConvertString(raw, member.ConvertType, attr, member);
        }

        // Setter.Property / Trigger.Property: a property name of the TargetType of the nearest Trigger or Style
        BindableProperty ResolveBindableProperty(string name, Scope scope, XObject node)
        {
            Type target = null;
            for (var s = scope; s != null && target == null; s = s.Parent)
                target = (s.Obj as TriggerBase)?.TargetType ?? (s.Obj as Style)?.TargetType;
            if (target == null) throw Error(node, $"No TargetType to find the property {name}");
            var local = name.Substring(name.LastIndexOf('.') + 1);
            return BindablePropertyOf(target, local)
                ?? throw Error(node, $"No bindable property {local} on {target.Name}");
        }

        object ConvertString(string raw, Type type, XObject node, Member member)
        {
            if (type == typeof(Type)) return ResolveTypeName(raw, node, false);
            try
            {
                var converter = member?.Clr?.GetCustomAttribute<TypeConverterAttribute>()?.Create();
                if (converter != null) return converter.ConvertFromInvariantString(raw);
            }
            catch (Exception ex)
            {
                throw Error(node, $"Cannot convert \"{raw}\" into {type.Name}", ex);
            }
            if (ValueConverter.TryConvert(raw, type, out var value)) return value;
            throw Error(node, $"Cannot convert \"{raw}\" into {type.Name}");
        }

        // {Name positional, Key=Value, Key={Nested}, Key='quoted'}
        object ParseMarkup(string s, ref int i, XElement node, Scope scope, NameScope names, object target, object targetProperty)
        {
            i++;
            var name = ReadToken(s, ref i);
            var type = ResolveTypeName(name, node, true);
            if (!typeof(IMarkupExtension).IsAssignableFrom(type)) throw Error(node, $"{name} is not a markup extension");
            var extension = Create(type, node);
            var provider = new XamlServiceProvider(this, node, scope, names, target, targetProperty);
            SkipSpaces(s, ref i);
            while (i < s.Length && s[i] != '}')
            {
                var start = i;
                var key = ReadToken(s, ref i);
                SkipSpaces(s, ref i);
                if (key.Length > 0 && i < s.Length && s[i] == '=') i++;
                else { key = type.GetCustomAttribute<ContentPropertyAttribute>()?.Name ?? throw Error(node, $"{name} takes no positional argument"); i = start; }
                SkipSpaces(s, ref i);
                var value = i < s.Length && s[i] == '{' ? ParseMarkup(s, ref i, node, scope, names, extension, key) : ReadValue(s, ref i);
                var property = BindingExpression.FindProperty(type, key) ?? throw Error(node, $"{name} has no property {key}");
                if (value is string text) value = ConvertString(text, property.PropertyType, node, null);
                else if (!ValueConverter.TryConvert(value, property.PropertyType, out value)) throw Error(node, $"Cannot assign {key} of {name}");
                property.SetValue(extension, value);
                SkipSpaces(s, ref i);
                if (i < s.Length && s[i] == ',') i++;
                SkipSpaces(s, ref i);
            }
            if (i >= s.Length) throw Error(node, $"Markup extension not closed: {s}");
            i++;
            try
            {
                return ((IMarkupExtension)extension).ProvideValue(provider);
            }
            catch (XamlParseException) { throw; }
            catch (Exception ex) { throw Error(node, $"{name}: {ex.Message}", ex); }
        }

        static void SkipSpaces(string s, ref int i)
        {
            while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
        }

        static string ReadToken(string s, ref int i)
        {
            SkipSpaces(s, ref i);
            var start = i;
            while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == ':' || s[i] == '.' || s[i] == '_')) i++;
            return s.Substring(start, i - start);
        }

        // a quoted or plain value up to ',' or '}' (backslash escapes)
        static string ReadValue(string s, ref int i)
        {
            var sb = new StringBuilder();
            if (s[i] == '\'' || s[i] == '"')
            {
                var quote = s[i++];
                while (i < s.Length && s[i] != quote)
                {
                    if (s[i] == '\\' && i + 1 < s.Length) i++;
                    sb.Append(s[i++]);
                }
                i++;
                return sb.ToString();
            }
            while (i < s.Length && s[i] != ',' && s[i] != '}')
            {
                if (s[i] == '\\' && i + 1 < s.Length) i++;
                sb.Append(s[i++]);
            }
            return sb.ToString().Trim();
        }

        Type ResolveElementType(XElement node)
        {
            var args = (string)node.Attribute(X + "TypeArguments");
            var typeArgs = args?.Split(',').Select(a => ResolveTypeName(a.Trim(), node, false)).ToArray();
            return ResolveType(node.Name.NamespaceName, node.Name.LocalName, typeArgs, node);
        }

        // "prefix:Name" or "Name" (default namespace); markup extensions are found as NameExtension or Name
        internal Type ResolveTypeName(string qualified, XObject node, bool extension)
        {
            var element = node as XElement ?? node.Parent;
            var colon = qualified.IndexOf(':');
            var ns = colon < 0 ? element.GetDefaultNamespace() : element.GetNamespaceOfPrefix(qualified.Substring(0, colon));
            if (ns == null) throw Error(node, $"Undeclared prefix in {qualified}");
            var name = qualified.Substring(colon + 1);
            return (extension ? TypeResolver.Find(ns.NamespaceName, name + "Extension", null, Root) : null)
                ?? ResolveType(ns.NamespaceName, name, null, node);
        }

        Type ResolveType(string uri, string name, Type[] typeArgs, XObject node)
            => TypeResolver.Find(uri, name, typeArgs, Root) ?? throw Error(node, $"Type {name} not found in xmlns {uri}");
    }

    // XAML namespaces to CLR types: clr-namespace URIs and [XmlnsDefinition] of the loaded assemblies.
    internal static class TypeResolver
    {
        static readonly object Lock = new object();
        static readonly HashSet<string> Visited = new HashSet<string>();
        static readonly Dictionary<Assembly, XmlnsDefinitionAttribute[]> Definitions = new Dictionary<Assembly, XmlnsDefinitionAttribute[]>();
        static readonly Dictionary<string, Type> Found = new Dictionary<string, Type>();

        // loads the assemblies the root's assembly references, recursively (so their XmlnsDefinitions are seen)
        internal static void EnsureLoaded(Assembly assembly)
        {
            lock (Lock)
            {
                if (!Visited.Add(assembly.FullName)) return;
                foreach (var reference in assembly.GetReferencedAssemblies())
                {
                    if (reference.Name.StartsWith("System") || reference.Name.StartsWith("Microsoft") || reference.Name == "netstandard") continue;
                    var loaded = TryLoad(reference.Name);
                    if (loaded != null) EnsureLoaded(loaded);
                }
            }
        }

        static Assembly TryLoad(string name)
        {
            try { return Assembly.Load(new AssemblyName(name)); }
            catch (Exception) { return null; }
        }

        internal static Type Find(string uri, string name, Type[] typeArgs, object root)
        {
            var typeName = typeArgs?.Length > 0 ? name + "`" + typeArgs.Length : name;
            var key = uri + "|" + typeName + "|" + root.GetType().Assembly.FullName;
            Type type;
            lock (Lock)
            {
                if (!Found.TryGetValue(key, out type))
                {
                    type = Namespaces(uri, root).Select(n => Lookup(n.Namespace + "." + typeName, n.Assembly)).FirstOrDefault(t => t != null);
                    Found[key] = type;
                }
            }
            return type != null && typeArgs?.Length > 0 ? type.MakeGenericType(typeArgs) : type;
        }

        static IEnumerable<(string Namespace, Assembly Assembly)> Namespaces(string uri, object root)
        {
            const string clr = "clr-namespace:";
            if (uri.StartsWith(clr))
            {
                var parts = uri.Substring(clr.Length).Split(';');
                var assemblyPart = parts.Skip(1).FirstOrDefault(p => p.Trim().StartsWith("assembly="));
                var assembly = assemblyPart == null ? root.GetType().Assembly : TryLoad(assemblyPart.Trim().Substring(9));
                yield return (parts[0].Trim(), assembly);
                yield break;
            }
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
            {
                if (!Definitions.TryGetValue(assembly, out var definitions))
                    Definitions[assembly] = definitions = assembly.GetCustomAttributes<XmlnsDefinitionAttribute>().ToArray();
                foreach (var d in definitions.Where(d => d.XmlNamespace == uri))
                    yield return (d.ClrNamespace, d.AssemblyName != null ? TryLoad(d.AssemblyName) : assembly);
            }
        }

        // in the named assembly, else in any loaded assembly (e.g. Prism.DryIoc.Forms types living in Prism.Forms)
        static Type Lookup(string fullName, Assembly assembly)
            => assembly?.GetType(fullName)
            ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null);
    }

    internal sealed class XamlServiceProvider : IServiceProvider, IProvideValueTarget, IRootObjectProvider, IXamlTypeResolver, IReferenceProvider
    {
        readonly XamlLoader _loader;
        readonly XElement _node;
        readonly XamlLoader.Scope _scope;
        readonly NameScope _names;

        internal XamlServiceProvider(XamlLoader loader, XElement node, XamlLoader.Scope scope, NameScope names, object target, object targetProperty)
        {
            _loader = loader;
            _node = node;
            _scope = scope;
            _names = names;
            TargetObject = target;
            TargetProperty = targetProperty;
        }

        public object TargetObject { get; }
        public object TargetProperty { get; }
        public object RootObject => _loader.Root;

        public object GetService(Type serviceType) => serviceType.IsInstanceOfType(this) ? this : null;
        public Type Resolve(string qualifiedTypeName, IServiceProvider serviceProvider = null) => _loader.ResolveTypeName(qualifiedTypeName, _node, false);

        public bool TryResolve(string qualifiedTypeName, out Type type)
        {
            try { type = Resolve(qualifiedTypeName); return true; }
            catch (XamlParseException) { type = null; return false; }
        }

        public object FindByName(string name) => _names.Find(name);

        internal object FindResource(string key) => _loader.TryFindResource(_scope, key, out var value) ? value
            : throw _loader.Error(_node, $"StaticResource not found for key {key}");
    }
}
