/*
 * Builds C# source text for a service class around a Refit API interface by reflecting over the
 * interface's methods. Most methods become a pass-through call to the API. When a method's name
 * starts with Get and its parameters qualify, it becomes a Fetch method that calls the API and
 * stores the result in the cache, plus a parameterless GetCached reader. The cache key names
 * collected on the way become a nested CacheKey class. The constructor, the cache and client
 * properties and the methods are then joined into one class string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace BraraRen.Mobile.Core.Extensions.ServiceGenerator
{
	public static class ServiceGenerator
	{
		public static string GenerateServiceDefinition<TApi>()
		{
			var t = typeof(TApi);
			// Drops the leading character, so IWeatherApi gives apiName WeatherApi, argName
			// weatherApi and class name WeatherService.
			var apiName = t.Name[1..];
			var argName = $"{char.ToLower(t.Name[1])}{t.Name[2..]}";
			var name = t.Name[1..].Replace("Api", "Service");

			var cacheKeys = new List<string>();

			var methods = string.Join($"{Environment.NewLine}{Environment.NewLine}", t.GetMethods().Select(md =>
			{
				var cached = md.Name.StartsWith("Get") && CanBeCached<TApi>(md);

				var pars = string.Join(", ", md.GetParameters().Select(p => $"{p.ParameterType.ToGenericTypeString()} {p.Name}"));

				if (!cached)
				{
					var contents = $"{apiName}.{md.Name}({string.Join(", ", md.GetParameters().Select(p => p.Name))})";

					return $"\tpublic {md.ReturnType.ToGenericTypeString()} {md.Name}({pars}){Environment.NewLine}\t => {contents};";
				}
				else
				{
					// For GetForecast the key name is Forecast. This yields FetchForecast, which
					// caches under CacheKey.ForForecast, and GetCachedForecast, which reads that
					// key.
					var result = md.Name.Replace("Get", "");
					cacheKeys.Add(result);

					var content = $"Cache.FetchAndCache(CacheKey.For{result}, () => {apiName}.{md.Name}({string.Join(", ", md.GetParameters().Select(p => p.Name))}));";
					// Uses the first generic argument of the return type, so a cached method must
					// return a generic type such as Task<Forecast>, whose Forecast becomes the
					// cache type.
					var top =
						$"Cache.GetOrDefault<{md.ReturnType.GetGenericArguments()[0].ToGenericTypeString()}>(CacheKey.For{result});";

					return string.Join($"{Environment.NewLine}{Environment.NewLine}", new[]
					{
						$"\tpublic {md.ReturnType.ToGenericTypeString()} {md.Name.Replace("Get", "Fetch")}({pars}){Environment.NewLine}\t => {content}",
						$"\tpublic {md.ReturnType.ToGenericTypeString()} {md.Name.Replace("Get", "GetCached")}(){Environment.NewLine}\t => {top}"
					});
				}
			}));

			// Each key's value is the lower-cased API name without Api, a dot, then the
			// lower-cased key name, e.g. weather.forecast. With no cached methods this is empty
			// and no CacheKey class is emitted.
			var keys = !cacheKeys.Any() ? "" : $"\tpublic class CacheKey{Environment.NewLine}\t{{{Environment.NewLine}{string.Join(Environment.NewLine, cacheKeys.Select(x => $"\t\t\tpublic static string For{x} => \"{apiName.Replace("Api", "").ToLower()}.{x.ToLower()}\";"))}{Environment.NewLine}\t}}";

			var constructor = $"\tpublic {name}(Lazy<ILogger> loggerFactory, Lazy<ICache> cacheFactory, Lazy<IRefitApiFactory<I{apiName}>> {argName}Factory) : base(loggerFactory){Environment.NewLine}\t{{{Environment.NewLine}\t\t_cacheFactory = cacheFactory;{Environment.NewLine}\t\t_{argName}Factory = {argName}Factory;{Environment.NewLine}\t}}";

			var cacheBit = $"\tprivate readonly Lazy<ICache> _cacheFactory;{Environment.NewLine}\tpublic ICache Cache => _cacheFactory.Value;";

			var clientBit =
				$"\tprivate readonly Lazy<IRefitApiFactory<I{apiName}>> _{argName}Factory;{Environment.NewLine}\tpublic I{apiName} {apiName} => _{argName}Factory.Value.Api;";

			return $"public class {name} : ServiceBase<{name}>, I{name}{Environment.NewLine}{{{Environment.NewLine}{constructor}{Environment.NewLine}{Environment.NewLine}{cacheBit}{Environment.NewLine}{Environment.NewLine}{clientBit}{Environment.NewLine}{Environment.NewLine}{methods}{(!string.IsNullOrWhiteSpace(keys) ? $"{Environment.NewLine}{Environment.NewLine}{keys}" : "")}{Environment.NewLine}}}";
		}

		/// <summary>
		/// A method can be converted to a cached method when every parameter other than a
		/// CancellationToken is of a type without public properties.
		/// </summary>
		internal static bool CanBeCached<TApi>(MethodInfo md)
			=> md.GetParameters().Where(p => p.ParameterType != typeof(CancellationToken)).All(x => !x.ParameterType.GetProperties().Any());
	}

	public static class TypeExtensions
	{
		public static string ToGenericTypeString(this Type t)
		{
			if (!t.IsGenericType)
				return t.Name;

			// Cuts the arity suffix, so List`1 becomes List. Arguments are rendered recursively,
			// so a Task of List of Foo prints as Task<List<Foo>>.
			var genericTypeName = t.GetGenericTypeDefinition().Name;
			genericTypeName = genericTypeName.Substring(0,
				genericTypeName.IndexOf('`'));

			var genericArgs = String.Join(",", t.GetGenericArguments()
				.Select(ta => ToGenericTypeString(ta))
				.ToArray());

			return genericTypeName + "<" + genericArgs + ">";
		}
	}
}
