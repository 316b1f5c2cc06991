/*
 * Makes, at run time, a class of a given name with one public read-write property per given name,
 * all of one type, and returns new instances of it. Utils.ToObjectList uses it to turn DataTable
 * rows into objects that bind by property name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

namespace MeltaTor
{
    public class ClassBuilder
    {
        readonly string className;
        readonly ModuleBuilder module;
        readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        public ClassBuilder(string ClassName)
        {
            className = ClassName;
            var assembly = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName(ClassName + "Assembly"), AssemblyBuilderAccess.Run);
            module = assembly.DefineDynamicModule(ClassName + "Module");
        }

        /// <summary>
        /// The class is made at the first call and reused by later calls with the same properties;
        /// other properties make another class, whose name takes a number after the given one.
        /// </summary>
        public object CreateObject(string[] PropertyNames, Type Type)
        {
            var key = Type.FullName + ":" + string.Join(",", PropertyNames);
            if (!types.TryGetValue(key, out var created))
            {
                var type = module.DefineType(types.Count == 0 ? className : className + types.Count, TypeAttributes.Public | TypeAttributes.Class);
                type.DefineDefaultConstructor(MethodAttributes.Public);
                foreach (var propertyName in PropertyNames)
                    CreateProperty(type, propertyName, Type);
                created = types[key] = type.CreateType();
            }
            return Activator.CreateInstance(created);
        }

        static void CreateProperty(TypeBuilder type, string name, Type propertyType)
        {
            var field = type.DefineField("_" + name, propertyType, FieldAttributes.Private);
            var property = type.DefineProperty(name, PropertyAttributes.None, propertyType, null);
            var attributes = MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig;

            var getter = type.DefineMethod("get_" + name, attributes, propertyType, Type.EmptyTypes);
            var il = getter.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldfld, field);
            il.Emit(OpCodes.Ret);

            var setter = type.DefineMethod("set_" + name, attributes, null, new[] { propertyType });
            il = setter.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Stfld, field);
            il.Emit(OpCodes.Ret);

            property.SetGetMethod(getter);
            property.SetSetMethod(setter);
        }
    }
}
