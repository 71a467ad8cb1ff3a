/*
 * Walks the user through the import wizard's collisions one at a time, writing each Replace or
 * Skip choice back into the shared Collisions list before moving on. Next and Back stay on this
 * step and move the index until the user passes the last or first collision; then the wizard's
 * default navigation takes over. Choosing to do the same for all files applies the current choice
 * to every collision at once and leaves the step immediately.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

using Taldarix.Common;
using Taldarix.SonoLab.UI.Utilities.ImportExportFiles;
using Taldarix.Common.FileSystem;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.UI.ViewModels;
using Taldarix.Common.UI.Wizard;
using log4net;
using Prism.Commands;

namespace Taldarix.SonoLab.UI.Utilities.ImportExportFiles
{
    class ResolveCollisionsViewModel : WizardStepViewModelBase
    {
        /// <summary>
        /// Index into Collisions of the collision being shown. Update and Filename read it, so it
        /// must stay inside the list while the list is non-empty.
        /// </summary>
        private int _currentCollision;
        private int _increment;

        private bool _replaceExistingFile;
        private bool _skipThisFile;
        private bool _doTheSameForAllFiles;

        private ImportWizardViewModel ImportWizardVM => (ImportWizardViewModel)_wizardViewModel;

        public List<FileCollision> Collisions => ImportWizardVM.Collisions;

        public string Filename => Collisions[_currentCollision].File.Filename;

        public bool ReplaceExistingFile
        {
            get => _replaceExistingFile;
            set => SetProperty(ref _replaceExistingFile, value);
        }

        public bool SkipThisFile
        {
            get => _skipThisFile;
            set => SetProperty(ref _skipThisFile, value);
        }

        public bool DoTheSameForAllFiles
        {
            get => _doTheSameForAllFiles;
            set => SetProperty(ref _doTheSameForAllFiles, value);
        }

        /// <summary>
        /// The apply-to-all option appears only when there is more than one collision.
        /// </summary>
        public bool ShowApplyToAllButton => Collisions.Count > 1;

        public ResolveCollisionsViewModel(WizardViewModelBase wizardViewModel) : base(wizardViewModel)
        {

        }

        public override void Initialize()
        {
            _currentCollision = 0;
            ReplaceExistingFile = true;
            SkipThisFile = false;
            DoTheSameForAllFiles = false;

            base.Initialize();
        }

        public override WizardStepViewModelBase GetNextStepViewModel()
        {
            if (DoTheSameForAllFiles)
            {
                ApplyToAllFiles();
                return base.GetNextStepViewModel();
            }

            SetCollisionAction();
            if (_currentCollision == Collisions.Count - 1)
            {
                return base.GetNextStepViewModel();
            }

            IncrementCurrentCollisionNumber(true);
            return this;
        }

        public override WizardStepViewModelBase GetPreviousStepViewModel()
        {
            if (DoTheSameForAllFiles)
            {
                ApplyToAllFiles();
                return base.GetPreviousStepViewModel();
            }

            SetCollisionAction();
            if (_currentCollision == 0)
            {
                return base.GetPreviousStepViewModel();
            }

            IncrementCurrentCollisionNumber(false);
            return this;
        }

        /// <summary>
        /// Reloads the two options from the stored action, so revisiting a collision shows the
        /// choice recorded for it rather than the last option ticked.
        /// </summary>
        public override void Update()
        {
            ImportWizardVM.Subtitle = "Resolve Filename Conflicts";
            ImportWizardVM.CanMoveBack = true;
            ImportWizardVM.CanMoveNext = true;
            ImportWizardVM.CanFinish = false;
            RaisePropertyChanged(nameof(Filename));
            RaisePropertyChanged(nameof(ShowApplyToAllButton));
            ReplaceExistingFile = Collisions[_currentCollision].CollisionAction == FileCollisionAction.Replace;
            SkipThisFile = Collisions[_currentCollision].CollisionAction == FileCollisionAction.Skip;
            base.Update();
        }

        private void SetCollisionAction()
        {
            Collisions[_currentCollision].CollisionAction =
                ReplaceExistingFile ? FileCollisionAction.Replace : FileCollisionAction.Skip;
        }

        /// <summary>
        /// Every entry into this step, forward or back, starts again at the first collision with
        /// apply-to-all cleared.
        /// </summary>
        public override void Entering(bool isForward)
        {
            _currentCollision = 0;
            DoTheSameForAllFiles = false;
        }

        /// <summary>
        /// Clamps the index to the list bounds. With three collisions, moving forward from index 2
        /// gives min(max(0,3),2) = 2, and moving back from 0 gives 0.
        /// </summary>
        private void IncrementCurrentCollisionNumber(bool isForward)
        {
            _increment = isForward ? 1 : -1;
            _currentCollision =
                Math.Min(Math.Max(0, _currentCollision + _increment), Collisions.Count - 1);
        }

        /// <summary>
        /// For Replace, the list is emptied instead of each entry being marked. Downstream this has
        /// the same effect, because the import wizard filters out only collisions marked Skip.
        /// </summary>
        private void ApplyToAllFiles()
        {
            if (ReplaceExistingFile)
                Collisions.Clear();
            else
                foreach (var collision in Collisions)
                    collision.CollisionAction = FileCollisionAction.Skip;
        }
    }
}
