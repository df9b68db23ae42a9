/*
 * Play-mode tests for panels and for the panel manager's focus handling; each test loads the test
 * scene first. Two tests fetch a scene view through its interface and check that Open activates
 * its GameObject and Close deactivates it. The focus test opens a content panel and two pop-ups
 * through the manager. It checks that only the most recently opened one has focus, and that
 * closing pop-ups passes focus back in reverse order. The two private IView classes only record
 * focus in a public flag.
 */
using System.Collections;
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Injectro.Test.Integration;
using Brarorix.Top.Common.Input;
using Brarorix.Top.Common.Input.Test;
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Top.Global.Localization;
using Brarorix.Top.Global.LoadScene;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.TestTools;
using static Brarorix.Top.Common.TestHelpers.TestUtils;

namespace Brarorix.Top.Common.PanelManager.Test
{
    public class PanelManagerTest : BaseLoadSceneForTest
    {
        private IInputManager inputManager;
        private ILocalizationManager localizationManager;
        private ILoadSceneManager loadSceneManager;

        protected override string SceneName => "PanelManagerTestScene";

        [UnityTest]
        public IEnumerator OpenPanel()
        {
            // The scene must be loaded before any bean is requested from it.
            yield return LoadScene();

            // Check panel open
            var panel = SceneContext.Instance.GetBean<ITestView>();
            
            // do  
            panel.Open();
            
            // Assert
            Assert.IsTrue(panel.GetGameObject().activeSelf);
        }
        
        [UnityTest]
        public IEnumerator ClosePanel()
        {
            yield return LoadScene();
            
            // Check panel open and close
            var panel = SceneContext.Instance.GetBean<ITestView>();
            
            // do  
            panel.Open();
            // Close follows Open in the same frame, so the check covers an immediate reversal.
            panel.Close();
            
            // Assert
            Assert.IsFalse(panel.GetGameObject().activeSelf);
        }

        [UnityTest]
        public IEnumerator Change_Focus_Panel()
        {
            yield return LoadScene();
            
            // Check panel switching focus

            var contentPanel = new TestContent();
            
            var testPopUp1 = new TestPopUp();
            var testPopUp2 = new TestPopUp();

            var panelManager = context.GetBean<IPanelManager>();

            // Before anything is opened, every flag holds its default false.
            Assert.That(contentPanel.IsOnFocus, Is.EqualTo(false));
            Assert.That(testPopUp1.IsOnFocus, Is.EqualTo(false));
            Assert.That(testPopUp2.IsOnFocus, Is.EqualTo(false));
            
            // do
            panelManager.OpenPanel(contentPanel);
            Assert.That(contentPanel.IsOnFocus, Is.EqualTo(true));
            Assert.That(testPopUp1.IsOnFocus, Is.EqualTo(false));
            Assert.That(testPopUp2.IsOnFocus, Is.EqualTo(false));

            // Opening a pop-up over content moves focus to the pop-up; both test classes return
            // true from IsOverlapFocus.
            panelManager.OpenPanel(testPopUp1);
            Assert.That(contentPanel.IsOnFocus, Is.EqualTo(false));
            Assert.That(testPopUp1.IsOnFocus, Is.EqualTo(true));
            Assert.That(testPopUp2.IsOnFocus, Is.EqualTo(false));

            // A second pop-up takes focus from the first, so only the newest view has it.
            panelManager.OpenPanel(testPopUp2);
            Assert.That(contentPanel.IsOnFocus, Is.EqualTo(false));
            Assert.That(testPopUp1.IsOnFocus, Is.EqualTo(false));
            Assert.That(testPopUp2.IsOnFocus, Is.EqualTo(true));

            // Closing the top pop-up gives focus back to the pop-up opened before it.
            panelManager.ClosePanel(testPopUp2);
            Assert.That(contentPanel.IsOnFocus, Is.EqualTo(false));
            Assert.That(testPopUp1.IsOnFocus, Is.EqualTo(true));
            Assert.That(testPopUp2.IsOnFocus, Is.EqualTo(false));

            // Closing the last pop-up gives focus back to the content panel.
            panelManager.ClosePanel(testPopUp1);
            Assert.That(contentPanel.IsOnFocus, Is.EqualTo(true));
            Assert.That(testPopUp1.IsOnFocus, Is.EqualTo(false));
            Assert.That(testPopUp2.IsOnFocus, Is.EqualTo(false));
        }

        /// <summary>
        /// Content-type view whose only behavior is setting IsOnFocus from the focus callbacks;
        /// Open and Close do nothing.
        /// </summary>
        private class TestContent : IView
        {
            public bool IsOnFocus;
            
            public void Open()
            {
            }

            public void Close()
            {
            }

            public void OnFocus()
            {
                IsOnFocus = true;
            }

            public void OnFocusLost()
            {
                IsOnFocus = false;
            }

            public IUIController GetCurrentController()
            {
                return null;
            }

            public GameObject GetGameObject()
            {
                return null;
            }

            public ViewType GetViewType()
            {
                return ViewType.Content;
            }

            public bool IsOverlapFocus()
            {
                return true;
            }
        }
        
        /// <summary>
        /// Same as TestContent except that it reports ViewType.PopUp.
        /// </summary>
        private class TestPopUp : IView
        {public bool IsOnFocus;
            
            public void Open()
            {
            }

            public void Close()
            {
            }

            public void OnFocus()
            {
                IsOnFocus = true;
            }

            public void OnFocusLost()
            {
                IsOnFocus = false;
            }

            public IUIController GetCurrentController()
            {
                return null;
            }

            public GameObject GetGameObject()
            {
                return null;
            }

            public ViewType GetViewType()
            {
                return ViewType.PopUp;
            }
            
            public bool IsOverlapFocus()
            {
                return true;
            }
        }
    }
    
    /// <summary>
    /// Scene view behind ITestView; it overrides only the controller, returning null, and the view
    /// type, returning Content.
    /// </summary>
    public class TestView : BaseView, ITestView
    {
        public override IUIController GetCurrentController()
        {
            return null;
        }

        public override ViewType GetViewType()
        {
            return ViewType.Content;
        }
    }
}
