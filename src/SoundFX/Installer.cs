/*
 * Wires the audio services into Zenject. Each AudioSource request gets a fresh component on its
 * own new game object, and the sound database is loaded from a resource. Tracks are indexed by
 * title for Sounds, and the main theme clip is looked up for Music.
 */
namespace ValviNia.SoundFX
{
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using Zenject;

    public class Installer : Installer<Installer>
    {
        public override void InstallBindings()
        {
            Container.Bind<AudioSource>().FromNewComponentOnNewGameObject().AsTransient();
            Container.Bind<SoundDatabase>().FromResource("SoundDatabase").AsSingle();
            // ToDictionary throws if two tracks share a title, so titles in the database must be
            // unique.
            Container.Bind<Dictionary<Track.Name, Track>>().FromMethod(FindAllTracks).AsSingle();
            Container.Bind<AudioClip>().WithId("MainTheme").FromMethod(FindMainTheme);
            Container.BindInterfacesAndSelfTo<Sounds.MatchSound>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<Sounds>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<Music>().AsSingle().NonLazy();
        }

        private Dictionary<Track.Name, Track> FindAllTracks(InjectContext injectContext)
        {
            var database = Container.Resolve<SoundDatabase>();

            return database == null ? null : database.Tracks.ToDictionary(track => track.Title, track => track);
        }

        private AudioClip FindMainTheme(InjectContext injectContext)
        {
            var database = Container.Resolve<SoundDatabase>();
            // Returns null when no track carries the database's MainTheme title.
            var mainTheme = database.Tracks.FirstOrDefault(track => track.Title == database.MainTheme);

            return mainTheme?.ClipAsset;
        }
    }
}
