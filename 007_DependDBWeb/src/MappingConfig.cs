using System;
using System.Collections.Generic;
using AutoMapper;
using DependDB.Database.Entities;
using DependDB.Web.Models;

namespace DependDB.Web
{
    /// <summary>
    /// The AutoMapper maps between each view model and its entity, both ways. The static
    /// constructor sets them up once, before the first Mapper call of a MappingRepository.
    /// </summary>
    public static class MappingConfig
    {
        private static readonly Dictionary<Type, Type> s_entityTypes = new Dictionary<Type, Type>
        {
            { typeof(AssemblyViewModel), typeof(AssemblyEntity) },
            { typeof(DependencyCategoryViewModel), typeof(DependencyCategoryEntity) },
            { typeof(DependencyTypeViewModel), typeof(DependencyTypeEntity) },
            { typeof(ProjectViewModel), typeof(ProjectEntity) },
            { typeof(ProjectBranchViewModel), typeof(ProjectBranchEntity) },
            { typeof(ProjectVersionViewModel), typeof(ProjectVersionEntity) }
        };

        static MappingConfig()
        {
            Mapper.Initialize(cfg =>
            {
                foreach (var pair in s_entityTypes)
                {
                    cfg.CreateMap(pair.Key, pair.Value);
                    cfg.CreateMap(pair.Value, pair.Key);
                }
            });
        }

        /// <summary>
        /// Does nothing itself: calling it runs the static constructor, once.
        /// </summary>
        public static void RegisterMappings()
        {
        }

        public static Type GetEntityTypeFor(Type viewModelType)
        {
            return s_entityTypes[viewModelType];
        }
    }
}
