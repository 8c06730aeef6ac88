/*
 * Helpers for the build providers: one rewrites a generated resource class so its ResourceManager
 * creates a DecoratedHybridResourceManager, and the other maps a file-name token to a culture.
 */
using System;
using System.CodeDom;
using System.Globalization;
using System.Linq;

namespace IxraNo.DotNetNukeResXBuildProvider
{
	static class Extensions
	{
		public static CodeCompileUnit Adapt(this CodeCompileUnit code, ResourcePathMetadata resourceMetaData)
		{
			// Replace the ResourceManager property to make it mapping-aware
			CodeTypeDeclaration clazz = code.Namespaces.Cast<CodeNamespace>().Single().Types.Cast<CodeTypeDeclaration>().Single();
			// Single throws unless the unit holds exactly one namespace with one type that has
			// exactly one ResourceManager property.
			CodeMemberProperty resourceManagerMember = clazz.Members.OfType<CodeMemberProperty>().Single(member => member.Name == "ResourceManager");

			resourceManagerMember.GetStatements.Clear();
			// The new getter creates the manager once and keeps it in the generated resourceMan
			// field, passing the class type and the file's virtual path so that lookups go through
			// Localization.
			resourceManagerMember.GetStatements.Add(new CodeConditionStatement(
				new CodeBinaryOperatorExpression(
					new CodeVariableReferenceExpression("resourceMan"),
					CodeBinaryOperatorType.IdentityEquality,
					new CodePrimitiveExpression(null)),
				new CodeAssignStatement(
					new CodeVariableReferenceExpression("resourceMan"),
					new CodeObjectCreateExpression("IxraNo.DotNetNukeResXBuildProvider.DecoratedHybridResourceManager", 
						new CodeTypeOfExpression(resourceMetaData.QualifiedTypeName), 
						new CodePrimitiveExpression(resourceMetaData.VirtualPath)))));

			resourceManagerMember.GetStatements.Add(new CodeMethodReturnStatement(
				new CodeVariableReferenceExpression("resourceMan")));

			return code;
		}

		public static bool TryGetCulture(string name, out CultureInfo culture)
		{
			try
			{
				culture = CultureInfo.GetCultureInfo(name);
			}
			catch (ArgumentException)
			{
				culture = CultureInfo.InvariantCulture;
			}

			// Returns false both for names that throw and for names that resolve to the invariant
			// culture, so callers treat either case as no culture.
			return culture != CultureInfo.InvariantCulture;
		}
	}
}
